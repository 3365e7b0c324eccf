/*
 * Keeps an undo/redo history of cell changes and keeps the do and undo buttons' enabled state in
 * line with it. position is the index of the last applied action, -1 when none; undoing moves it
 * back and redoing forward, and recording a new action drops any redoable entries first.
 */
using Android.Widget;
using MELVINIX.Takuzu.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Takuzu.Android
{
    class UndoManager
    {
        private Button doButton;
        private Button undoButton;
        public List<ItemDoUndo> Actions = new List<ItemDoUndo>();
        public int position = -1;

        public UndoManager(Button buttonDo, Button buttonUndo)
        {
            doButton = buttonDo;
            undoButton = buttonUndo;
        }

        public void actionAdd(ItemDoUndo item)
        {
            // A new action after undos discards the redo tail, e.g. with three actions and
            // position 0, entries 2 and 1 are removed and the new one becomes index 1.
            if (position != Actions.Count() - 1)
            {
                removeLastEntryToPos();
                doButton.Enabled = false;
            }
            Actions.Add(item);
            undoButton.Enabled = true;
            position++;
        }

        public ItemDoUndo clickUndo()
        {
            if (position == -1)
            {
                return null;
            }

            ItemDoUndo value = Actions[position];
            position--;

            if (position == -1)
            {
                undoButton.Enabled = false;
            }

            doButton.Enabled = true;
            return value;
        }

        public ItemDoUndo clickDo()
        {
            // Callers must only redo when an entry exists beyond position, i.e. while the do
            // button is enabled; otherwise the index is out of range.
            position++;

            if (position == Actions.Count() - 1)
            {
                doButton.Enabled = false;
            }
            else
            {
                doButton.Enabled = true;
            }

            if (position != -1)
            {
                undoButton.Enabled = true;
            }
            else
            {
                undoButton.Enabled = false;
            }
            return Actions[position];
        }

        private void removeLastEntryToPos()
        {
            int count = Actions.Count() - 1;
            for (int i = count; i > position; i--)
            {
                Actions.RemoveAt(i);
            }
        }

        public void clearAll()
        {
            this.Actions.Clear();
            this.position = -1;
            doButton.Enabled = false;
            undoButton.Enabled = false;
        }
    }
}
