/*
 * Builds puzzles by filling a whole grid at random and then emptying its cells one at a time in
 * random order. A cell stays empty only when CompleteSolver, capped at the requested level, can
 * still complete the grid. Kept givens are locked, and ClearUnlockedCells wipes the solver's
 * deductions after each trial, so every test starts from the current puzzle. A puzzle is returned
 * only if at least one removal needed exactly the requested level; otherwise generation starts
 * over.
 */
using System;
using System.Collections.Generic;
using MELVINIX.Takuzu.Model;
using MELVINIX.Takuzu.Model.Validators;
using Random = System.Random;

namespace MELVINIX.Takuzu.Algorithms
{
	public class Generator
	{
		private Random random = new Random();
		private Validator validator = new CompleteValidator();
		private CompleteSolver solver = new CompleteSolver();

		public Random Random
		{
			get
			{
				return random;
			}

			set
			{
				random = value;
			}
		}

		public GeneratorResult Generate(int size, Level level)
		{
			IGrid solutionGrid = GenerateFullGrid(size);
			IGrid grid = solutionGrid.Clone() as IGrid;
			int count = grid.Count;
			
			solver.Level = level;

			List<int> indices = new List<int>();
			for (int i = 0; i < count; i++)
			{
				indices.Add(i);
			}

			bool mustTestNextDigit = false;

			while (indices.Count > 0)
			{
				int index = indices[random.Next(indices.Count)];
				ICell cell = grid[index];
				cell.IsLocked = false;
				Digit originalDigit = cell.Digit;
				cell.Digit = Digit.None;
				
				solver.Solve(grid);

				bool keepDigitEmpty = false;

				if (grid.IsFull)
				{
					// Until some removal has needed the requested level, any removal that leaves
					// the grid solvable is kept. Once one has, later removals are kept only if
					// they need exactly that level too.
					if (!mustTestNextDigit)
					{
						if (solver.LastSolveLevel == level)
						{
							mustTestNextDigit = true;
						}

						keepDigitEmpty = true;
					}

					else if (solver.LastSolveLevel == level)
					{
						keepDigitEmpty = true;
					}
				}

				if (!keepDigitEmpty)
				{
					// restore digit
					cell.Digit = originalDigit;
					cell.IsLocked = true;
				}
				
				grid.ClearUnlockedCells();
				indices.Remove(index);
			}

			if (mustTestNextDigit)
			{
				return new GeneratorResult
				{
					Level = level,
					Solution = solutionGrid,
					Puzzle = grid,
				};
			}

			return Generate(size, level);
		}

		public IGrid GenerateFullGrid(int size)
		{
			Grid grid = new Grid(size);

			while (!grid.IsFull)
			{
				int index = GetRandomNone(grid);
				// random.Next(2) yields 0 or 1, which is cast to a Digit.
				Digit digit = (Digit) random.Next(2);

				// If neither digit can be placed at this cell, the partial grid is abandoned and a
				// fresh one is built.
				if (!TryAddingDigit(grid, index, digit))
				{
					if (!TryAddingDigit(grid, index, digit.GetOpposite()))
					{
						return GenerateFullGrid(size);
					}
				}
			}

			return grid;
		}

		private int GetRandomNone(IGrid grid)
		{
			int noneCount = random.Next(grid.NoneCount);
			int count = grid.Count;

			for (int i = 0; i < count; i++)
			{
				if (grid[i].Digit == Digit.None)
				{
					if (noneCount == 0)
					{
						return i;
					}

					noneCount--;
				}
			}

			return -1;
		}

		private bool TryAddingDigit(IGrid grid, int index, Digit digit)
		{
			ICell cell = grid[index];

			cell.Digit = digit;
			if (!validator.Validate(grid))
			{
				cell.Digit = Digit.None;
				return false;
			}
			
			// The solver's deductions are accepted only if the grid still validates. On success
			// every filled cell, deductions included, is locked, so later ClearUnlockedCells calls
			// keep it.
			solver.Solve(grid);
			if (validator.Validate(grid))
			{
				int count = grid.Count;
				
				for (int i = 0; i < count; i++)
				{
					ICell c = grid[i];
					if (c.Digit != Digit.None)
					{
						c.IsLocked = true;
					}
				}
				
				return true;
			}

			// The new digit is not locked yet, so it is cleared along with the deductions.
			grid.ClearUnlockedCells();
			return false;
		}
	}
}
