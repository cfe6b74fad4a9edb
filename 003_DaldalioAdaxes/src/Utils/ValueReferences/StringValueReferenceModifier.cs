using System;
using System.Globalization;
using System.Text;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Keeps the leading characters of the formatted value: a longer value is cut to the length,
	/// a shorter one is padded on the right when a padding character is given
	/// ("%name,3%", "%name,5,0%").
	/// </summary>
	public class StringValueReferenceModifier : ValueReferenceModifier
	{
		#region Construction

		public StringValueReferenceModifier(int length, char? paddingChar)
		{
			if (length < 0)
				throw new ArgumentOutOfRangeException("length");
			this.length = length;
			this.paddingChar = paddingChar;
		}
		#endregion

		#region Public methods

		public override string ToString()
		{
			StringBuilder resultBuilder = new StringBuilder();
			// Produces "length" or "length,char"; a "%" padding character is doubled to "%%" so it
			// is not read as a reference marker.
			resultBuilder.Append(this.length.ToString(CultureInfo.InvariantCulture));
			if (this.paddingChar.HasValue)
			{
				resultBuilder.Append(',');
				resultBuilder.Append(this.paddingChar.Value);
				if (this.paddingChar == '%')
					resultBuilder.Append('%');
			}
			return resultBuilder.ToString();
		}

		public override bool Equals(object? obj)
		{
			if (obj == null)
				return false;

			if (ReferenceEquals(obj, this))
				return true;

			StringValueReferenceModifier? other = obj as StringValueReferenceModifier;
			if (other == null)
				return false;

			return this.length == other.length && this.paddingChar.Equals(other.paddingChar);
		}

		public override int GetHashCode()
		{
			return unchecked(0x1AE8EED8 ^ (this.length.GetHashCode() ^ this.paddingChar.GetHashCode()));
		}

		public override object? ModifyBeforeFormatting(string propertyName, object? value, ResolveValueReferenceContext context)
		{
			// The value is cut after formatting, when it is a string.
			return value;
		}

		public override string? ModifyAfterFormatting(string propertyName, string? value, ResolveValueReferenceContext context)
		{
			if (value == null)
				return null;

			if (this.length < value.Length)
				return value.Substring(0, this.length);

			return this.paddingChar.HasValue ? value.PadRight(this.length, this.paddingChar.Value) : value;
		}
		#endregion

		#region Public properties

		public int Length
		{
			get { return this.length; }
		}

		public char? PaddingChar
		{
			get { return this.paddingChar; }
		}
		#endregion

		#region Private fields

		private readonly int length;
		private readonly char? paddingChar;

		#endregion
	}
}
