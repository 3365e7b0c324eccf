/*
 * Uses the rule that no two lines may be equal. A line with exactly two empty cells that agrees
 * with a full line on every filled position gets those cells set to the full line's opposites.
 * Rows go first, then columns, and only for Grid instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MELVINIX.Takuzu.Model;

namespace MELVINIX.Takuzu.Algorithms
{
	public class Level3Solver : Solver
	{
		public Level3Solver()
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

			if (cellCollection is Grid)
			{
				Grid grid = cellCollection as Grid;

				SolveWithoutIdenticalLines(grid.Rows);

				if (grid.IsFull)
				{
					return;
				}

				SolveWithoutIdenticalLines(grid.Columns);
			}
		}

		private void SolveWithoutIdenticalLines(IEnumerable<ILine> lines)
		{
			Collection<ILine> half = new Collection<ILine>();
			Collection<ILine> full = new Collection<ILine>();
			
			foreach (ILine line in lines)
			{
				if (line.IsFull)
				{
					full.Add(line);
				}

				else if (line.NoneCount == 2)
				{
					half.Add(line);
				}
			}

			foreach (ILine line in half)
			{
				foreach (ILine other in full)
				{
					if (line.CouldEqual(other))
					{
						// For example, full 0 1 1 0 1 0 and partial 0 1 _ _ 1 0 give 0 1 0 1 1 0.
						line.SetDigitsToAvoidBeingIdentical(other);
						// Each full line is matched to at most one partial line, and the break
						// leaves the loop before the changed collection is enumerated again.
						full.Remove(other);
						break;
					}
				}
			}
		}

		#endregion
	}
}
