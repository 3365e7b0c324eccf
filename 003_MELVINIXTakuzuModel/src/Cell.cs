/*
 * Models one grid cell as a three-state digit, with a lock flag, a temporary flag and an event
 * raised only when the digit actually changes. Cells are read from and printed as characters: '.'
 * for empty, '0' and '1' for unlocked digits, and uppercase 'O' and 'I' for locked ones. Equality
 * compares only the digit and ignores the lock and temporary flags. DigitExtensions steps a digit
 * through the cycle None, Zero, One and back to None, and swaps Zero and One.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace MELVINIX.Takuzu.Model
{
	public enum Digit : int
	{
		/// <summary>
		/// None is -1 so that GetHashCode's digit + 1 maps None, Zero and One to 0, 1 and 2.
		/// </summary>
		None = -1,
		Zero = 0,
		One  = 1
	}

	public delegate void DigitChangedHandler(ICell cell, Digit oldDigit, Digit newDigit);

	public interface ICloneable
	{
		object Clone();
	}

	public interface ICell : IDisposable, ICloneable, IEquatable<ICell>
	{
		event DigitChangedHandler DigitChanged;

		Digit Digit { get; set; }
		bool IsLocked { get; set; }
		bool IsTemporary { get; set; }

		string ToString();
		string ToString(bool showLocked);
	}

	public class Cell : ICell
	{
		public event DigitChangedHandler DigitChanged;

		/// <summary>
		/// In each table, index 0 is the character printed for an unlocked cell and index 1 the one
		/// printed for a locked cell.
		/// </summary>
		private static readonly char[] EmptyCharacters = new char[] { '.' };
		private static readonly char[] ZeroCharacters  = new char[] { '0', 'O' };
		private static readonly char[] OneCharacters   = new char[] { '1', 'I' };

		private static ReadOnlyCollection<char> characters;
		internal static ReadOnlyCollection<char> Characters
		{
			get
			{
				if (characters == null)
				{
					// Built on first read and cached, in the order '.', '0', 'O', '1', 'I'.
					characters = new ReadOnlyCollection<char>(EmptyCharacters.Concat(ZeroCharacters.Concat(OneCharacters)).ToList());
				}
				return characters;
			}
		}

		private Digit digit = Digit.None;
		public Digit Digit
		{
			get { return digit; }
			set
			{
				// The lock is checked before the value is compared, so on a locked cell even
				// setting the current digit again throws.
				if (IsLocked) throw new InvalidOperationException("digit can not be set when cell is locked");
				if (value != digit)
				{
					Digit oldDigit = digit;
					digit = value;
					// Subscribers receive the old and new digit, and only when the two differ.
					if (DigitChanged != null)
						DigitChanged(this, oldDigit, digit);
				}
			}
		}

		public bool IsLocked { get; set; }
		public bool IsTemporary { get; set; }

		internal Cell(Digit digit = Digit.None, bool isLocked = false)
		{
			// Digit must be set before IsLocked, because the setter throws once the cell is
			// locked.
			Digit    = digit;
			IsLocked = isLocked;
		}

		internal Cell(char character)
		{
			// A character that is in none of the tables leaves the cell empty and unlocked.
			if (Cell.EmptyCharacters.Contains(character)) Digit = Digit.None;
			else if (Cell.ZeroCharacters.Contains(character)) Digit = Digit.Zero;
			else if (Cell.OneCharacters.Contains(character)) Digit = Digit.One;

			// Only the uppercase 'O' and 'I' lock the cell, because '.', '0' and '1' are not
			// uppercase.
			if (Cell.Characters.Contains(character) && char.IsUpper(character)) IsLocked = true;
		}

		public void Dispose()
		{
			DigitChanged = null;
		}

		public bool Equals(ICell cell)
		{
			if (cell == null) return false;
			if (cell == this) return true;

			return cell.Digit == digit;
		}

		public override bool Equals(object obj)
		{
			return (obj is ICell) && Equals(obj as ICell);
		}

		public override int GetHashCode()
		{
			return (int)digit + 1;
		}

		public object Clone()
		{
			// The clone starts with no DigitChanged subscribers, so its changes reach only the
			// collections that hold it.
			var clone = (Cell)this.MemberwiseClone();
			clone.DigitChanged = null;
			return clone;
		}

		public override string ToString()
		{
			return ToString(true);
		}

		public string ToString(bool showLocked)
		{
			switch (Digit)
			{
				case Digit.None: return EmptyCharacters[0].ToString();
				// For example, a locked Zero prints "O" when showLocked is true and "0" when it is
				// false.
				case Digit.Zero: return (showLocked && IsLocked ? ZeroCharacters[1] : ZeroCharacters[0]).ToString();
				case Digit.One: return (showLocked && IsLocked ? OneCharacters[1] : OneCharacters[0]).ToString();
				default: return null;
			}
		}
	}

	public static class DigitExtensions
	{
		public static Digit GetOpposite(this Digit digit)
		{
			switch (digit)
			{
				case Digit.None: return Digit.None;
				case Digit.Zero: return Digit.One;
				case Digit.One: return Digit.Zero;
				default: return Digit.None;
			}
		}

		public static Digit GetNext(this Digit digit)
		{
			switch (digit)
			{
				// Each call advances one step, so three calls starting from Zero go to One, then
				// None, then back to Zero.
				case Digit.None: return Digit.Zero;
				case Digit.Zero: return Digit.One;
				case Digit.One: return Digit.None;
				default: return Digit.None;
			}
		}

		public static Digit GetPrevious(this Digit digit)
		{
			switch (digit)
			{
				// This is the reverse of GetNext, so GetPrevious(GetNext(d)) returns d.
				case Digit.None: return Digit.One;
				case Digit.Zero: return Digit.None;
				case Digit.One: return Digit.Zero;
				default: return Digit.None;
			}
		}
	}
}
