/*
 * Shared contract for grids and lines: counts of each digit state, fullness, indexed cell access,
 * clearing and completion percentage.
 */
using System;

namespace MELVINIX.Takuzu.Model
{
	public interface ICellCollection : IDisposable, ICloneable, IEquatable<ICellCollection>
	{
		int NoneCount { get; }
		int ZeroCount { get; }
		int OneCount  { get; }
		int Count     { get; }

		bool IsFull { get; }

		ICell this[int index] { get; }

		void ClearUnlockedCells();
		void ClearTemporaryCells();
		int GetCompletionPercentage();
	}
}
