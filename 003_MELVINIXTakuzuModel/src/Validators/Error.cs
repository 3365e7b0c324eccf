/*
 * Base for validation errors: it records whether a row or a column failed. Two errors are equal
 * only if this kind matches, and each subclass adds its own fields to that comparison.
 */
namespace MELVINIX.Takuzu.Model.Validators
{
	public abstract class Error
	{
		public LineType LineType { get; internal set; }

		protected Error() { }

		public override bool Equals(object obj)
		{
			if (obj == null || !(obj is Error)) return false;
			var other = obj as Error;
			return other.LineType == this.LineType;
		}

		public override int GetHashCode()
		{
			return LineType.GetHashCode();
		}
	}
}
