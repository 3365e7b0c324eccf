/*
 * Runs the level solvers in order from easiest up to the configured Level, and goes back to the
 * easiest whenever a harder one fills any cell. LastSolveLevel records the hardest solver that
 * filled anything; Generator reads it to judge a puzzle's difficulty.
 */
using System;
using MELVINIX.Takuzu.Model;

namespace MELVINIX.Takuzu.Algorithms
{
	public class CompleteSolver : Solver
	{
		private Solver[] solvers = new Solver[]
		{
			new Level1Solver(),
			new Level2Solver(),
			new Level3Solver()
		};

		public CompleteSolver()
		{
			Level = Level.Three;
		}

		public Level Level
		{
			get;
			set;
		}

		public Level? LastSolveLevel
		{
			get;

			private set;
		}

		#region Solver

		public override void Solve(ICellCollection cellCollection)
		{
			if (cellCollection == null)
			{
				throw new ArgumentNullException("cellCollection");
			}

			// LastSolveLevel stays null if the collection is already full or no solver fills a
			// cell.
			LastSolveLevel = null;

			if (cellCollection.IsFull)
			{
				return;
			}

			for (int i = 0; i <= (int) Level; i++)
			{
				int noneCount = cellCollection.NoneCount;
				
				Solver solver = solvers[i];
				solver.Solve(cellCollection);

				int newNoneCount = cellCollection.NoneCount;

				if (newNoneCount != noneCount)
				{
					if (LastSolveLevel == null || (int) LastSolveLevel.Value < i)
					{
						LastSolveLevel = (Level) i;
					}

					if (cellCollection.IsFull)
					{
						break;
					}
					
					// Setting i to -1 makes the loop's i++ resume at solver 0, so the cheaper
					// rules get another pass first. Progress made by solver 0 just moves on to
					// solver 1.
					if (i > 0)
					{
						// restart with the first solver
						i = -1;
					}
				}
			}
		}

		#endregion
	}
}
