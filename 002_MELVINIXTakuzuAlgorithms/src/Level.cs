/*
 * Difficulty levels; their values 0 to 2 index CompleteSolver's solver array.
 */
namespace MELVINIX.Takuzu.Algorithms
{
	public enum Level
	{
		One = 0,
		Two = 1,
		Three = 2,
	}
}
