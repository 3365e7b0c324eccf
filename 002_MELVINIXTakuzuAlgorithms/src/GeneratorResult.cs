/*
 * Bundles a generated puzzle, its full solution and the requested level.
 */
using MELVINIX.Takuzu.Model;

namespace MELVINIX.Takuzu.Algorithms
{
	public struct GeneratorResult
	{
		public Level Level;
		
		public IGrid Puzzle;

		public IGrid Solution;
	}
}
