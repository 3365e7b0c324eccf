/*
 * Solves by local deduction. A line that already holds half its cells in one digit gets the other
 * digit everywhere else, and no three equal digits may sit in a row, so cells beside a pair or
 * between two equal digits get the opposite. A private Context is a cursor over a grid or a single
 * line; its Row, Column, LineType, Line and CellIndex are kept in step. Every deduced cell goes
 * through FillCell, which reapplies the rules along that cell's line and, in a grid, along the
 * crossing line, so one deduction can cascade.
 */
using System;
using System.Collections.Generic;
using MELVINIX.Takuzu.Model;

namespace MELVINIX.Takuzu.Algorithms
{
	public partial class Level1Solver : Solver
	{
		public Level1Solver()
		{
		}

		#region Solver

		public override void Solve(ICellCollection cellCollection)
		{
			if (cellCollection == null)
			{
				throw new ArgumentNullException("cellCollection");
			}

			if (cellCollection.IsFull)
			{
				return;
			}

			// A new Context per call, so cursor fields and the indices buffer never carry over
			// between calls.
			Context context = new Context();
			context.Solve(cellCollection);
		}

		#endregion
	}

	public partial class Level1Solver
	{
		private partial class Context
		{
			#region Fields

			private int column;

			private int row;

			private LineType lineType;

			private int cellIndex;

			/// <summary>
			/// Reused buffer returned by IndicesOfFewerCells. Each call clears it, so a returned
			/// list is only valid until the next call.
			/// </summary>
			private List<int> indices = new List<int>();

			#endregion

			#region Constructors

			public Context()
			{

			}

			#endregion

			#region Properties

			public IGrid Grid
			{
				get;
				set;
			}

			/// <summary>
			/// In row mode a new row switches Line. In column mode the row is instead the position
			/// within the current column; Column mirrors this.
			/// </summary>
			public int Row
			{
				get
				{
					return row;
				}

				set
				{
					row = value;

					if (lineType == LineType.Row)
					{
						Line = Grid.Rows[value];
					}

					else
					{
						cellIndex = value;
					}
				}
			}

			public int Column
			{
				get
				{
					return column;
				}

				set
				{
					column = value;

					if (lineType == LineType.Row)
					{
						cellIndex = value;
					}

					else
					{
						Line = Grid.Columns[value];
					}
				}
			}

			public LineType LineType
			{
				get
				{
					return lineType;
				}

				// Switching mode reloads Line and cellIndex from the stored row and column. The
				// cursor stays on the same grid cell but now sees its crossing line, so Grid must
				// be set.
				set
				{
					lineType = value;

					if (lineType == LineType.Row)
					{
						Line = Grid.Rows[row];
						cellIndex = column;
					}

					else
					{
						Line = Grid.Columns[column];
						cellIndex = row;
					}
				}
			}

			public ILine Line
			{
				get;
				set;
			}

			public int CellIndex
			{
				get
				{
					return cellIndex;
				}

				set
				{
					cellIndex = value;

					if (lineType == LineType.Row)
					{
						column = value;
					}

					else
					{
						row = value;
					}
				}
			}

			#endregion

			#region Methods

			public void SolveGrid()
			{
				IGrid grid = Grid;
				LineType = LineType.Row;

				// solve rows
				for (int i = 0; i < grid.Size; i++)
				{
					Row = i;
					SolveWithDigitCount();
				}

				LineType = LineType.Column;

				// solve columns
				for (int i = 0; i < grid.Size; i++)
				{
					Column = i;
					SolveWithDigitCount();
				}

				if (grid.IsFull)
				{
					return;
				}

				// solve empty cells
				IList<int> fewerCellIndices = IndicesOfFewerCells(grid);
				int c = fewerCellIndices.Count;

				for (int i = 0; i < c; i++)
				{
					int index = fewerCellIndices[i];

					// Row and Column are set before LineType because the LineType setter reloads
					// Line and cellIndex from both. For example, size 6 and index 15 give row 2,
					// column 3.
					Row = index / grid.Size;
					Column = index % grid.Size;

					Digit originalDigit = grid[index].Digit;

					LineType = LineType.Row;
					if (!Line.IsFull)
					{
						SolveFromCell();
					}


					// A filled cell is checked in its column too. An empty cell that the row pass
					// filled is skipped here, because FillCell has already run the column rules on
					// it.
					if (grid[index].Digit == originalDigit)
					{
						LineType = LineType.Column;
						if (!Line.IsFull)
						{
							SolveFromCell();
						}
					}

					if (grid.IsFull)
					{
						break;
					}
				}
			}

			/// <summary>
			/// Single-line path: CellIndex alone moves the cursor, since the Row and Column setters
			/// would read the null Grid.
			/// </summary>
			public void SolveLine()
			{
				SolveWithDigitCount();

				ILine line = Line;
				if (line.IsFull)
				{
					return;
				}

				IList<int> fewerCellIndices = IndicesOfFewerCells(line);
				int c = fewerCellIndices.Count;

				for (int i = 0; i < c; i++)
				{
					int index = fewerCellIndices[i];
					CellIndex = index;
					
					SolveFromCell();

					if (line.IsFull)
					{
						break;
					}
				}
			}

			private IList<int> IndicesOfFewerCells(ICellCollection collection)
			{
				// For example, a 6-cell collection with 4 empty cells (4 > 3) yields its 2 filled
				// positions, and with 3 empty cells it yields those 3. Either kind works, because
				// SolveFromCell dispatches on the cell's state.
				indices.Clear();
				int c = collection.Count;
				
				// we want to iterate through the fewer cells
				// if there are less None cells, then we keep the indices of these cells
				// otherwise, we keep the indices of the non-None cells
				// in both cases, indices will contain fewer cells than c / 2
				// this will be faster later, when we solve using indices, because it means
				// that we will iterate a maximum of c / 2 cells
				
				if (collection.NoneCount > c / 2)
				{
					for (int i = 0; i < c; i++)
					{
						if (collection[i].Digit != Digit.None)
						{
							indices.Add(i);
						}
					}
				}
				
				else
				{
					for (int i = 0; i < c; i++)
					{
						if (collection[i].Digit == Digit.None)
						{
							indices.Add(i);
						}
					}
				}

				return indices;
			}

			private void SolveWithDigitCount()
			{
				ILine line = Line;
				int c = line.Count;
				int halfCount = c / 2;

				Digit targetDigit = Digit.None;

				// For example, a 6-cell line with three 0s has halfCount 3, so every empty cell
				// becomes 1. Zeros are checked first.
				if (line.ZeroCount == halfCount)
				{
					// fill with 1s
					targetDigit = Digit.One;
				}

				else if (line.OneCount == halfCount)
				{
					// fill with 0s
					targetDigit = Digit.Zero;
				}

				else
				{
					return;
				}

				for (int i = 0; i < c; i++)
				{
					if (line[i].Digit == Digit.None)
					{
						// solveCurrentLine is false because this loop completes the current line
						// itself; only the crossing line needs propagation.
						FillCell(i, targetDigit, false);
					}
				}
			}

			private void SolveFromCell()
			{
				if (Line[CellIndex].Digit == Digit.None)
				{
					SolveFromEmptyCell();
				}

				else
				{
					SolveFromFullCell();
				}
			}

			/// <summary>
			/// Case 1: two equal digits just before the cell (1 1 _) force the opposite. Case 2
			/// mirrors this after the cell. Case 3 is a cell between two equal digits (1 _ 1 gives
			/// 0). The index guards keep lookups inside the line at its ends.
			/// </summary>
			private void SolveFromEmptyCell()
			{
				ILine line = Line;
				int index = CellIndex;
				
				// note: 0 <= index < line.Count

				ICell previousCell = (index > 0) ? line[index - 1] : null;
				bool isPreviousCellValid = previousCell != null && previousCell.Digit != Digit.None;

				if (isPreviousCellValid && index > 1 && line[index - 2].Digit == previousCell.Digit)
				{
					// case 1
					
					FillCell(index, previousCell.Digit.GetOpposite());
					return;
				}

				ICell nextCell = (index < (line.Count - 1)) ? line[index + 1] : null;
				bool isNextCellValid = nextCell != null && nextCell.Digit != Digit.None;

				if (isNextCellValid && index < (line.Count - 2) && line[index + 2].Digit == nextCell.Digit)
				{
					// case 2
					
					FillCell(index, nextCell.Digit.GetOpposite());
					return;
				}

				if (isPreviousCellValid)
				{
					if (isNextCellValid && previousCell.Digit == nextCell.Digit)
					{
						// case 3
						
						FillCell(index, previousCell.Digit.GetOpposite());
					}
				}
			}

			/// <summary>
			/// From a cell holding digit d: if a neighbour also holds d, the empty cells just
			/// beyond the pair get the opposite (_ 1 1 _ becomes 0 1 1 0). If a neighbour is empty
			/// and the cell past it holds d, the gap gets the opposite (1 _ 1 becomes 1 0 1).
			/// </summary>
			private void SolveFromFullCell()
			{
				ILine line = Line;

				int c = line.Count;
				int index = CellIndex;

				ICell cell = line[index];
				Digit digit = cell.Digit;
				Digit oppositeDigit = digit.GetOpposite();

				int previousIndex = index - 1;
				ICell previousCell = null;
				Digit previousDigit = Digit.None;

				if (previousIndex >= 0)
				{
					previousCell = line[previousIndex];
					previousDigit = previousCell.Digit;
				}

				int nextIndex = index + 1;
				ICell nextCell = null;
				Digit nextDigit = Digit.None;

				if (nextIndex < c)
				{
					nextCell = line[nextIndex];
					nextDigit = nextCell.Digit;
				}

				// case 4
				if (previousCell != null)
				{
					// note: 0 <= index < line.Count
					
					int previousPreviousIndex = index - 2;
					ICell previousPreviousCell = (previousPreviousIndex >= 0) ? line[previousPreviousIndex] : null;

					if (previousDigit == digit)
					{
						// case 4.2, 4.3
						
						if (previousPreviousCell != null && previousPreviousCell.Digit == Digit.None)
						{
							FillCell(previousPreviousIndex, oppositeDigit);
						}

						if (nextCell != null && nextDigit == Digit.None)
						{
							FillCell(nextIndex, oppositeDigit);
						}

						return;
					}

					else if (previousDigit == Digit.None)
					{
						if (previousPreviousCell != null && previousPreviousCell.Digit == digit)
						{
							// case 4.1
							
							FillCell(previousIndex, oppositeDigit);
						}
					}
				}

				// case 5
				if (nextCell != null)
				{
					// note: 0 <= index < line.Count
					
					int nextNextIndex = index + 2;
					ICell nextNextCell = (nextNextIndex < c) ? line[nextNextIndex] : null;

					if (nextDigit == digit)
					{
						// case 5.2, 5.3
						
						if (nextNextCell != null && nextNextCell.Digit == Digit.None)
						{
							FillCell(nextNextIndex, oppositeDigit);
						}

						if (previousCell != null && previousDigit == Digit.None)
						{
							FillCell(previousIndex, oppositeDigit);
						}
					}

					else if (nextDigit == Digit.None)
					{
						if (nextNextCell != null && nextNextCell.Digit == digit)
						{
							// case 5.1
							
							FillCell(nextIndex, oppositeDigit);
						}
					}
				}
			}

			/// <summary>
			/// Writes the digit, then moves the cursor to that cell and reruns the count and
			/// full-cell rules on the current line (unless told not to) and, in a grid, on the
			/// crossing line. Mode and CellIndex are restored afterwards, so the caller's cursor is
			/// unchanged. Each nested fill is aimed at a cell its caller found empty.
			/// </summary>
			private void FillCell(int index, Digit digit, bool solveCurrentLine = true)
			{
				Line[index].Digit = digit;

				int originalCellIndex = CellIndex;
				CellIndex = index;

				if (solveCurrentLine)
				{
					SolveWithDigitCount();
				
					if (!Line.IsFull)
					{
						SolveFromFullCell();
					}
				}

				if (Grid != null)
				{
					SwapLineType();
					SolveWithDigitCount();

					if (!Line.IsFull)
					{
						SolveFromFullCell();
					}

					SwapLineType();
				}

				CellIndex = originalCellIndex;
			}

			/// <summary>
			/// Through the LineType setter, Line becomes the crossing line through the current
			/// cell; calling this twice returns to the original line.
			/// </summary>
			private void SwapLineType()
			{
				if (LineType == LineType.Row)
				{
					LineType = LineType.Column;
				}
				
				else
				{
					LineType = LineType.Row;
				}
			}

			#endregion
		}
	}

	public partial class Level1Solver
	{
		private partial class Context
		{
			#region Methods

			/// <summary>
			/// A grid is solved through its rows and columns; a single line alone, with no Grid.
			/// </summary>
			public void Solve(ICellCollection cellCollection)
			{
				// Grid stays null for a single line. FillCell then skips the crossing-line step,
				// and the Row and Column setters, which read Grid, go unused.
				Grid = cellCollection as IGrid;

				if (Grid != null)
				{
					SolveGrid();
				}

				else
				{
					Line = cellCollection as ILine;
					SolveLine();
				}
			}

			#endregion
		}
	}
}
