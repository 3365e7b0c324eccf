/*
 * Base class of all validators. Validate first clears the previous errors, then checks either a
 * single line or a whole grid, rows before columns. CurrentLineType and CurrentLineIndex are set
 * before each line is checked, so subclasses can stamp them on the errors they create. With
 * GenerateErrors false, checking stops at the first failure; with it true, every line is checked
 * and all errors collect in Errors until the next Validate call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MELVINIX.Takuzu.Model.Validators
{
	public abstract class Validator
	{
		protected Collection<Error> errors;

		public virtual bool GenerateErrors { get; set; }

		public IEnumerable<Error> Errors
		{
			// This returns the live collection, which the next Validate call clears.
			get { return errors; }
		}

		protected LineType CurrentLineType { get; private set; }
		protected int CurrentLineIndex     { get; private set; }

		protected Validator()
		{
			this.errors = new Collection<Error>();
		}

		public bool Validate(IGrid grid)
		{
			if (grid == null) throw new ArgumentNullException("grid");
			errors.Clear();
			return ValidateGrid(grid);
		}

		public bool Validate(ILine line)
		{
			if (line == null) throw new ArgumentNullException("line");
			errors.Clear();
			return ValidateLine(line);
		}

		protected virtual bool ValidateGrid(IGrid grid)
		{
			bool valid = true;
			CurrentLineType = LineType.Row;
			valid &= ValidateLines(grid.Rows);
			// When errors are not wanted, failing rows skip the column pass.
			if (!valid && !GenerateErrors) return false;
			CurrentLineType = LineType.Column;
			valid &= ValidateLines(grid.Columns);
			return valid;
		}

		protected virtual bool ValidateLines(ReadOnlyCollection<ILine> lines)
		{
			bool valid = true;
			for (int i = 0; i < lines.Count; i++)
			{
				// The index is set before the line is checked, so any error the subclass creates
				// records this line.
				this.CurrentLineIndex = i;
				valid &= ValidateLine(lines[i]);
				if (!valid && !GenerateErrors) return false;
			}
			return valid;
		}

		protected virtual bool ValidateLine(ILine line)
		{
			// By default every line is accepted.
			return true;
		}
	}
}
