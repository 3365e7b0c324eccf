/*
 * Base for solvers that fill empty cells of a collection in place.
 */
using MELVINIX.Takuzu.Model;

namespace MELVINIX.Takuzu.Algorithms
{
	public abstract class Solver
	{
		public abstract void Solve(ICellCollection cellCollection);
	}
}
