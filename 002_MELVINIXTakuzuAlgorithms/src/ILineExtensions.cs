/*
 * Level3Solver uses these helpers. CouldEqual reports whether two lines agree at every position
 * where both hold digits. SetDigitsToAvoidBeingIdentical fills each empty cell with the opposite
 * of the other line's digit there.
 */
using MELVINIX.Takuzu.Model;

namespace MELVINIX.Takuzu.Algorithms
{
	internal static class ILineExtensions
	{
		internal static bool CouldEqual(this ILine line, ILine other)
		{
			int c = line.Count;
			for (int i = 0; i < c; i++)
			{
				Digit digit = line[i].Digit;
				Digit otherDigit = other[i].Digit;

				if (digit != Digit.None && otherDigit != Digit.None)
				{
					if (digit != otherDigit)
					{
						return false;
					}
				}
			}

			return true;
		}
		
		internal static void SetDigitsToAvoidBeingIdentical(this ILine line, ILine other)
		{
			int c = line.Count;
			for (int i = 0; i < c; i++)
			{
				ICell cell = line[i];

				if (cell.Digit == Digit.None)
				{
					Digit otherDigit = other[i].Digit;
					cell.Digit = otherDigit.GetOpposite();
				}
			}
		}
	}
}
