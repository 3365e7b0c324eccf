/*
 * Handles lines that need exactly one more of some digit to reach half. Each empty cell is tried
 * as the place for that digit, with every other empty cell given the opposite; if that trial line
 * fails CompleteValidator, the cell must hold the opposite. Grids are processed row by row, then
 * column by column, in place.
 */
using System;
using MELVINIX.Takuzu.Model;
using MELVINIX.Takuzu.Model.Validators;

namespace MELVINIX.Takuzu.Algorithms
{
	public partial class Level2Solver : Solver
	{
		private CompleteValidator validator = new CompleteValidator();

		public Level2Solver()
		{
		}

		private bool SolveWithCombinations(ILine line)
		{
			if (line.NoneCount < 3)
			{
				return false;
			}

			int c = line.Count;
			Digit targetDigit = Digit.None;
			// For example, a 6-cell line holding two 0s has halfCountMaxValue 2, so one 0 is still
			// to place. If both digits stand at 2, 0 is chosen.
			int halfCountMaxValue = line.Count / 2 - 1;

			if (line.ZeroCount == halfCountMaxValue)
			{
				// fill with 0s
				targetDigit = Digit.Zero;
			}

			else if (line.OneCount == halfCountMaxValue)
			{
				// fill with 1s
				targetDigit = Digit.One;
			}

			else
			{
				// no cells to fill
				return false;
			}
			
			Digit oppositeDigit = targetDigit.GetOpposite();

			bool hasSuccessfullyTestedDigit = false;
			
			for (int i = 0; i < c; i++)
			{
				ICell cell = line[i];

				if (cell.Digit == Digit.None)
				{
					// Cells set to the opposite earlier in this loop stay set, so later trials
					// build on them.
					CreateCombination(line, i, targetDigit);
					
					bool isValidWithCellDigitInCombination = validator.Validate(line);
					// All trial cells, including the tested one, were marked IsTemporary by
					// CreateCombination and are handed to ClearTemporaryCells before the verdict
					// is written.
					line.ClearTemporaryCells();

					if (!isValidWithCellDigitInCombination)
					{
						cell.Digit = oppositeDigit;
						hasSuccessfullyTestedDigit = true;
					}
				}
			}

			// With a single empty cell left, that cell is the only place the missing target digit
			// can go.
			if  (line.NoneCount == 1)
			{
				for (int i = 0; i < c; i++)
				{
					ICell cell = line[i];

					if (cell.Digit == Digit.None)
					{
						cell.Digit = targetDigit;
						break;
					}
				}
			}

			return hasSuccessfullyTestedDigit;
		}

		private void CreateCombination(ILine line, int cellIndex, Digit digit)
		{
			Digit oppositeDigit = digit.GetOpposite();
			int c = line.Count;

			for (int i = 0; i < c; i++)
			{
				ICell cell = line[i];

				if (cell.Digit == Digit.None)
				{
					cell.IsTemporary = true;
					cell.Digit = oppositeDigit;
				}
			}

			line[cellIndex].Digit = digit;
		}
	}

	public partial class Level2Solver
	{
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

			if (cellCollection is IGrid)
			{
				IGrid grid = cellCollection as IGrid;

				foreach (ILine row in grid.Rows)
				{
					SolveWithCombinations(row);
				}

				foreach (ILine column in grid.Columns)
				{
					SolveWithCombinations(column);
				}
			}

			else if (cellCollection is ILine)
			{
				SolveWithCombinations(cellCollection as ILine);
			}
		}

		#endregion
	}
}
