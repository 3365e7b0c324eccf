/*
 * A line is a row or column view over cells that the grid owns, printed as one character per cell.
 * LineType tells validators which kind of line they are checking.
 */
using System.Text;

namespace MELVINIX.Takuzu.Model
{
	public enum LineType
	{
		Row,
		Column
	}

	public interface ILine : ICellCollection
	{
		string ToString();
		string ToString(bool spacing, bool showLocked);
	}

	public class Line : CellCollection, ILine
	{
		internal Line(ICell[] cells)
		{
			Cells = cells;
		}

		private StringBuilder stringBuilder;

		public override string ToString()
		{
			return ToString(false, true);
		}

		public string ToString(bool spacing, bool showLocked)
		{
			if (stringBuilder == null) stringBuilder = new StringBuilder();
			else stringBuilder.Clear();
			for (int i = 0; i < Count; i++)
			{
				stringBuilder.Append(this[i].ToString(showLocked));
				// Spacing puts one space between cells and none after the last, giving for example
				// "0 1 . I".
				if (spacing && i != Count - 1) stringBuilder.Append(" ");
			}
			return stringBuilder.ToString();
		}
	}
}
