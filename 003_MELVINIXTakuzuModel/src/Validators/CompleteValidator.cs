/*
 * Runs the digit count, digit sequence and identical-lines validators, in that order, on the same
 * grid or line, and gathers their errors into this validator's own list.
 */
using System.Collections.Generic;

namespace MELVINIX.Takuzu.Model.Validators
{
	public class CompleteValidator : Validator
	{
		private List<Validator> validators;

		public override bool GenerateErrors
		{
			get { return base.GenerateErrors; }
			set
			{
				base.GenerateErrors = value;
				// The flag is passed on so that the child validators also record errors, or also
				// stop at their first failure.
				foreach (var validator in validators) validator.GenerateErrors = value;
			}
		}

		public CompleteValidator()
		{
			var validators = new List<Validator>();
			validators.Add(new DigitCountValidator());
			validators.Add(new DigitSequenceValidator());
			validators.Add(new IdenticalLinesValidator());
			this.validators = validators;
		}

		protected override bool ValidateGrid(IGrid grid)
		{
			bool valid = true;
			foreach (var validator in validators)
			{
				if (!validator.Validate(grid))
				{
					// When errors are not wanted, the first failing child decides the result and
					// the remaining children are not run.
					if (!GenerateErrors) return false;
					// Each child clears its own errors when it validates, so they are copied here
					// right after each run.
					foreach (var error in validator.Errors) errors.Add(error);
					valid = false;
				}
			}
			return valid;
		}

		protected override bool ValidateLine(ILine line)
		{
			bool valid = true;
			foreach (var validator in validators)
			{
				if (!validator.Validate(line))
				{
					if (!GenerateErrors) return false;
					foreach (var error in validator.Errors) errors.Add(error);
					valid = false;
				}
			}
			return valid;
		}
	}
}
