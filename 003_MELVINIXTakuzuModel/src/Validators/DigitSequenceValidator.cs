/*
 * Finds runs of more than two equal digits within a line and records where each run starts and how
 * long it is. Empty cells never form runs, because a run ends whenever the next cell is empty or
 * differs. For example, "0001.." ends a run at i = 2 with length 3, which gives an error with
 * SequenceIndex 0 and SequenceLength 3; counting then restarts at index 3.
 */
namespace MELVINIX.Takuzu.Model.Validators
{
	public class DigitSequenceError : Error
	{
		private int lineIndex;
		public int LineIndex
		{
			get { return lineIndex; }
			internal set { lineIndex = value; }
		}

		private int sequenceIndex;
		public int SequenceIndex
		{
			get { return sequenceIndex; }
			internal set { sequenceIndex = value; }
		}

		private int sequenceLength;
		public int SequenceLength
		{
			get { return sequenceLength; }
			internal set { sequenceLength = value; }
		}

		public override bool Equals(object obj)
		{
			if (obj == null || !(obj is DigitSequenceError) || !base.Equals(obj)) return false;
			var other = obj as DigitSequenceError;
			return other.LineIndex == LineIndex && other.SequenceIndex == SequenceIndex && other.SequenceLength == SequenceLength;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	public class DigitSequenceValidator : Validator
	{
		private const int MaxSequenceLength = 2;

		protected override bool ValidateLine(ILine line)
		{
			int sequenceIndex  = 0;
			int sequenceLength = 0;
			bool noErrors      = true;
			for (int i = 0, count = line.Count; i < count; i++)
			{
				sequenceLength++;
				// When errors are not wanted, this returns as soon as a run reaches three cells,
				// without waiting for the run to end.
				if (!GenerateErrors && sequenceLength > DigitSequenceValidator.MaxSequenceLength) return false;
				var digit     = line[i].Digit;
				// The cell after the last one is treated as empty, so a run that reaches the end
				// of the line is still closed and checked.
				var nextDigit = i + 1 >= count ? Digit.None : line[i + 1].Digit;
				if (nextDigit == Digit.None || nextDigit != digit)
				{
					if (sequenceLength > DigitSequenceValidator.MaxSequenceLength)
					{
						var error = new DigitSequenceError();
						error.LineType       = CurrentLineType;
						error.LineIndex      = CurrentLineIndex;
						error.SequenceIndex  = sequenceIndex;
						error.SequenceLength = sequenceLength;
						errors.Add(error);
						noErrors = false;
					}
					// The next run starts at the following cell, with its length counted from
					// zero.
					sequenceIndex  = i + 1;
					sequenceLength = 0;
				}
			}
			return noErrors;
		}
	}
}
