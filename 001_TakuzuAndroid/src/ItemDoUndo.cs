/*
 * Records one grid cell change for undo and redo: the cell's x and y and its digit.
 */
using MELVINIX.Takuzu.Algorithms;
using MELVINIX.Takuzu.Model;

namespace Takuzu.Android
{
    class ItemDoUndo
    {
        public int x;
        public int y;
        public Digit digit;

        public ItemDoUndo(int x, int y, Digit digit)
        {
            this.x = x;
            this.y = y;
            this.digit = digit;
        }
    }
}
