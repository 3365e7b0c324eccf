/*
 * Stores a square grid as one flat row-major array of cells, and the two-index indexer maps (row,
 * column) to row * Size + column. Rows and Columns are built on first use as Line views that wrap
 * the same cell objects, so a digit set through the grid is seen by its lines and by the
 * validators that read them. A grid is created either empty from a size, or from text in which
 * only cell characters count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace MELVINIX.Takuzu.Model
{
	public interface IGrid : ICellCollection
	{
		int Size { get; }
		ICell this[int row, int column] { get; }
		ReadOnlyCollection<ILine> Rows    { get; }
		ReadOnlyCollection<ILine> Columns { get; }

		string ToString();
		string ToString(bool spacing, bool showLocked);
	}

	public class Grid : CellCollection, IGrid
	{
		public int Size { get; private set; }
		public ICell this[int row, int column]
		{
			// For example, with Size 6 the cell at (2, 3) is flat index 15.
			get { return this[row * Size + column]; }
		}

		private ReadOnlyCollection<ILine> columns;
		public ReadOnlyCollection<ILine> Columns
		{
			get
			{
				if (columns == null)
				{
					ILine[] columns   = new ILine[Size];
					for (int i = 0; i < columns.Length; i++)
					{
						ICell[] columnCells = new ICell[Size];
						// Each column holds the grid's own ICell instances, taken down column i
						// row by row.
						for (int j = 0; j < columnCells.Length; j++) columnCells[j] = this[j, i];
						columns[i] = new Line(columnCells);
					}
					this.columns = new ReadOnlyCollection<ILine>(columns);
				}
				return columns;
			}
		}

		private ReadOnlyCollection<ILine> rows;
		public ReadOnlyCollection<ILine> Rows
		{
			get
			{
				if (rows == null)
				{
					ILine[] rows   = new ILine[Size];
					for (int i = 0; i < rows.Length; i++)
					{
						ICell[] rowCells = new ICell[Size];
						for (int j = 0; j < rowCells.Length; j++) rowCells[j] = this[i, j];
						rows[i] = new Line(rowCells);
					}
					this.rows = new ReadOnlyCollection<ILine>(rows);
				}
				return rows;
			}
		}

		public Grid(int size)
		{
			// The size must be even and at least 4.
			if (size < 4) throw new ArgumentOutOfRangeException("size");
			if (size % 2 != 0) throw new ArgumentException("size should be a multiple of 2");
			int count = size * size;
			var cells = new ICell[count];
			for (int i = 0; i < count; i++) cells[i] = new Cell();
			Size  = size;
			Cells = cells;
		}

		public Grid(string format)
		{
			if (format == null) throw new ArgumentNullException();
			var cells = new List<ICell>();
			// Any character that is not a cell character, such as a space or a newline, is
			// skipped, so the text can be laid out freely.
			foreach (char character in format) if (Cell.Characters.Contains(character)) cells.Add(new Cell(character));
			double sqr = Math.Sqrt(cells.Count);
			// The check accepts any cell count whose square root is an even whole number: 36 cells
			// give Size 6, while 12 cells give about 3.46 and 9 cells give 3, and both are
			// rejected.
			if (sqr == 0.0 || sqr % 2 != 0.0) throw new ArgumentException("invalid digit count (must be the square of a power of 2)");
			Size  = (int)sqr;
			Cells = cells.ToArray();
		}

		public object Clone()
		{
			var clone = base.Clone() as Grid;
			// Clearing the cached views makes the clone build its Rows and Columns from its own
			// cells on first use.
			clone.rows = null;
			clone.columns = null;
			return clone;
		}

		private StringBuilder stringBuilder;

		public override string ToString()
		{
			return ToString(false, true);
		}

		public string ToString(bool spacing, bool showLocked)
		{
			// One builder is kept and reused by every call to this method.
			if (stringBuilder == null) stringBuilder = new StringBuilder();
			else stringBuilder.Clear();
			for (int i = 0; i < Size; i++)
			{
				stringBuilder.Append(Rows[i].ToString(spacing, showLocked));
				// With spacing, rows are separated by newlines and nothing follows the last row;
				// without spacing, the result is one unbroken string of Size * Size characters.
				if (spacing && i != Size - 1) stringBuilder.AppendLine();
			}
			return stringBuilder.ToString();
		}
	}
}
