/*
 * Reports groups of full lines that read the same, comparing rows only with rows and columns only
 * with columns.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MELVINIX.Takuzu.Model.Validators
{
	public class IdenticalLinesError : Error
	{
		private ReadOnlyCollection<int> lineIndices;
		public ReadOnlyCollection<int> LineIndices
		{
			get { return lineIndices; }
			internal set
			{
				lineIndices = value;
			}
		}

		public override bool Equals(object obj)
		{
			if (obj == null || !(obj is IdenticalLinesError) || !base.Equals(obj)) return false;
			var other = obj as IdenticalLinesError;
			return other.LineIndices.SequenceEqual(LineIndices);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	public class IdenticalLinesValidator : Validator
	{
		/// <summary>
		/// This overrides the whole-collection step, so validating a single line falls back to the
		/// default check, which accepts any line.
		/// </summary>
		protected override bool ValidateLines(ReadOnlyCollection<ILine> lines)
		{
			var linesDictionary    = new Dictionary<string, Collection<int>>();
			for (int i = 0, count = lines.Count; i < count; i++)
			{
				var    line        = lines[i];
				// With showLocked false, a locked 'O' and an unlocked '0' print the same, so
				// locking does not affect the comparison.
				string lineString  = line.ToString(false, false);
				// Lines that still contain empty cells are never compared.
				if (line.IsFull)
				{
					if (linesDictionary.ContainsKey(lineString))
					{
						// When errors are not wanted, the second occurrence of a line is enough to
						// fail.
						if (!GenerateErrors) return false;
						linesDictionary[lineString].Add(i);
					}
					else
					{
						var collection = new Collection<int>();
						collection.Add(i);
						linesDictionary[lineString] = collection;
					}
				}
			}
			bool noErrors = true;
			if (GenerateErrors)
			{
				foreach (var indices in linesDictionary.Values)
				{
					if (indices.Count > 1)
					{
						var error = new IdenticalLinesError();
						error.LineType    = CurrentLineType;
						// One error is made per group; for example, identical rows 1 and 4 give
						// indices [1, 4].
						error.LineIndices = new ReadOnlyCollection<int>(indices);
						errors.Add(error);
						noErrors = false;
					}
				}
			}
			return noErrors;
		}
	}
}
