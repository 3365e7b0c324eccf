/*
 * Flags any row or column in which more than half of the cells are zeros, or more than half are
 * ones.
 */
namespace MELVINIX.Takuzu.Model.Validators
{
	public class DigitCountError : Error
	{
		private int lineIndex;
		public int LineIndex
		{
			get { return lineIndex; }
			internal set { lineIndex = value; }
		}

		public override bool Equals(object obj)
		{
			if (obj == null || !(obj is DigitCountError) || !base.Equals(obj)) return false;
			var other = obj as DigitCountError;
			return other.LineIndex == this.LineIndex;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	public class DigitCountValidator : Validator
	{
		protected override bool ValidateGrid(IGrid grid)
		{
			// This is a grid-wide precheck. With Size 6 there are 36 cells and the limit is 18; if
			// the whole grid holds more zeros or ones than that, some line must exceed its own
			// limit. In that case, when errors are not wanted, it returns false without scanning
			// the lines; otherwise it falls through to the per-line scan.
			int maxDigitCountPerRow = grid.Count / 2;
			bool  noErrors          = grid.ZeroCount <= maxDigitCountPerRow && grid.OneCount <= maxDigitCountPerRow;
			if (!noErrors && !GenerateErrors) return false;
			return base.ValidateGrid(grid);
		}

		protected override bool ValidateLine(ILine line)
		{
			int maxDigitCount    = line.Count / 2;
			// With 6 cells the limit is 3, so a line holding four ones fails.
			bool excessiveDigits = line.ZeroCount > maxDigitCount || line.OneCount > maxDigitCount;
			if (excessiveDigits && GenerateErrors)
			{
				var error = new DigitCountError();
				error.LineType = CurrentLineType;
				error.LineIndex = CurrentLineIndex;
				errors.Add(error);
			}
			return !excessiveDigits;
		}
	}
}
