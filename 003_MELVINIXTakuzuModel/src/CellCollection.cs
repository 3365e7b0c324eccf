/*
 * Tracks a fixed array of cells and keeps running counts of Zero and One digits by listening to
 * each cell's DigitChanged event. Derived classes supply the array through the protected Cells
 * setter, which unsubscribes from the old cells, resets the counts and rebuilds them from the new
 * cells. Dispose and the finalizer detach by assigning null. Clone deep-copies the cells and
 * assigns the copies so the clone counts only its own cells.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MELVINIX.Takuzu.Model
{
    public abstract class CellCollection : ICellCollection
    {
        #region members

        /// <summary>
        /// Null until a derived class assigns Cells; Count, the indexer and the other methods read
        /// it directly.
        /// </summary>
        ICell[] cells;

        #endregion

        #region constructor and destructor

        protected CellCollection()
        {
        }

        /// <summary>
        /// Detaches the handlers from the cells by running Dispose.
        /// </summary>
        ~CellCollection()
        {
            Dispose();
        }

        #endregion

        #region properties
        public int Count { get { return cells.Length; } }

        /// <summary>
        /// Derived rather than stored: 6 cells with 2 zeros and 1 one give 3.
        /// </summary>
        public int NoneCount { get { return Count - ZeroCount - OneCount; } }

        public int ZeroCount { get; private set; }

        public int OneCount { get; private set; }

        public bool IsFull { get { return NoneCount == 0; } }

        public ICell this[int index] { get { return cells[index]; } }

        protected ICell[] Cells
        {
            get
            {
                return cells;
            }

            // Assigning the array already held does nothing, so the counts are not rebuilt.
            set
            {
                // If this is the first time we are initiating cells or the cells change
                if (value != cells)
                {
                    // disconnect from the old cells
                    if (cells != null)
                        foreach (ICell cell in cells)
                            cell.DigitChanged -= new DigitChangedHandler(UpdateCount);

                    // update cells
                    cells = value;
                    // The counts restart from zero before the new cells are counted.
                    ZeroCount = 0;
                    OneCount = 0;

                    // connect to the new cells and get initial digit counts
                    if (cells != null)
                        foreach (ICell cell in cells)
                        {
                            cell.DigitChanged += new DigitChangedHandler(UpdateCount);
                            // Each existing digit is treated as a change from None, so the same
                            // handler builds the initial counts: cells Zero, One and None give
                            // ZeroCount 1 and OneCount 1.
                            UpdateCount(cell, Digit.None, cell.Digit);
                        }
                }
            }
        }

        #endregion

        #region ICellCollection members

        [SuppressMessage("Microsoft.Usage",
                         "CA2213:DisposableFieldsShouldBeDisposed",
                         MessageId = "cells",
                         Justification = "It does not implement IDisposable ...")]
        public void Dispose()
        {
            // Going through the setter unsubscribes from every cell and zeroes the counts;
            // afterwards members that read the cells array would throw NullReferenceException.
            Cells = null;
        }

        /// <summary>
        /// Two collections are equal when they have the same count and each cell equals the cell at
        /// the same position.
        /// </summary>
        public bool Equals(ICellCollection cellCollection)
        {
            // If parameter is null, return false.
            if (Object.ReferenceEquals(cellCollection, null))
                return false;

            // Optimization for a common success case.
            if (Object.ReferenceEquals(cellCollection, this))
                return true;

            // If count is not the same ...
            if (cellCollection.Count != Count)
                return false;

            // Check cells are equal
            for (int i = 0; i < cellCollection.Count; i++)
                if (!cellCollection[i].Equals(cells[i]))
                    return false;

            return true;
        }

        public override bool Equals(Object obj)
        {
            // Only CellCollection instances can be equal; anything else gives false.
            return obj is CellCollection && Equals(obj as CellCollection);
        }

        public override int GetHashCode()
        {
            // Sums the hashes of at most the first 16 cells, each shifted left by twice its index,
            // starting from int.MinValue; two cells hashing to 1 give int.MinValue + 1 + 4.
            int hashValue = int.MinValue;

            for (int length = Math.Min(cells.Length, 16), i = 0; i < length; i++)
            {
                int hashCode = cells[i].GetHashCode();
                int shiftBits = i * 2;

                hashValue += (hashCode << shiftBits);
            }

            return hashValue;
        }

        public Object Clone()
        {
            // MemberwiseClone copies the field references, so the clone starts out sharing the
            // original's cell array until it is replaced below.
            CellCollection cellCollection = MemberwiseClone() as CellCollection;
            ICell[] clonedCells = new ICell[cells.Length];

            for (int i = 0; i < cells.Length; i++)
                clonedCells[i] = cells[i].Clone() as ICell;

            // Assigning through the setter subscribes the clone to its own cloned cells and
            // recounts them.
            cellCollection.Cells = clonedCells;

            return cellCollection;
        }

        public void ClearUnlockedCells()
        {
            for (int i = 0; i < cells.Length; i++)
            {
                ICell cell = cells[i];

                // Locked cells keep their digit.
                if (!cell.IsLocked)
                    cell.Digit = Digit.None;
            }
        }

        public void ClearTemporaryCells()
        {
            for (int i = 0; i < cells.Length; i++)
            {
                ICell cell = cells[i];

                if (cell.IsTemporary)
                {
                    cell.Digit = Digit.None;
                    // The temporary flag is cleared as well as the digit.
                    cell.IsTemporary = false;
                }
            }
        }

        /// <summary>
        /// Only unlocked cells count, and the result is truncated, so 2 filled of 3 unlocked gives
        /// 66. With no unlocked cell, the collection is complete: 100.
        /// </summary>
        public int GetCompletionPercentage()
        {
            int numDefinedCells = 0;
            int numUnlockedCells = 0;

            // Count all cells that are unlock and have not the None digit
            for (int i = 0; i < cells.Length; i++)
            {
                ICell cell = cells[i];

                if (!cell.IsLocked)
                {
                    numUnlockedCells++;

                    if (cell.Digit != Digit.None)
                        numDefinedCells++;
                }
            }

            // compute the completion percentage
            if (numUnlockedCells == 0)
                return 100;
            return (int)(100.0 * numDefinedCells / numUnlockedCells);
        }
        #endregion


        #region private members

        /// <summary>
        /// Handles DigitChanged by removing the old digit from its count and adding the new one;
        /// None changes neither count. Zero to One gives ZeroCount -1 and OneCount +1.
        /// </summary>
        private void UpdateCount(ICell cell, Digit oldDigit, Digit newDigit)
        {
            // decrement previous
            if (oldDigit != Digit.None)
            {
                switch (oldDigit)
                {
                    case Digit.Zero:
                        ZeroCount--;
                        break;

                    case Digit.One:
                        OneCount--;
                        break;
                }
            }

            // increment new
            if (newDigit != Digit.None)
            {
                switch (newDigit)
                {
                    case Digit.Zero:
                        ZeroCount++;
                        break;

                    case Digit.One:
                        OneCount++;
                        break;
                }
            }
        }
        #endregion
    }
}
