/*
 * Fixes a property value's text to a given length for a value reference. Longer text is cut, and
 * shorter text is padded on the right when a padding character is set. ToString writes the length,
 * then a comma and the padding character if one is set, with a percent sign doubled.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	public class StringValueReferenceModification : ValueReferenceModification
	{
		#region Construction

		public StringValueReferenceModification(int length, char? paddingChar)
		{
			// Negative lengths are rejected. Zero is allowed and cuts any text to an empty string.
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
			resultBuilder.Append(this.length.ToString(CultureInfo.InvariantCulture));
			if (this.paddingChar.HasValue)
			{
				resultBuilder.Append(',');
				resultBuilder.Append((char) this.paddingChar);
				// A percent padding character is written as "%%", so length 5 with '%' gives
				// "5,%%".
				if (this.paddingChar == '%')
					resultBuilder.Append('%');
			}
			return resultBuilder.ToString();
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (obj == this)
				return true;

			StringValueReferenceModification strModification =
				obj as StringValueReferenceModification;
			
			if (strModification == null)
				return false;

			return
				this.length == strModification.length &&
				this.paddingChar.Equals(strModification.paddingChar);
		}

		public override int GetHashCode()
		{
			return
				unchecked(0x1AE8EED8 ^
				(this.length.GetHashCode() ^
				this.paddingChar.GetHashCode()));
		}

		public override object ModifyValue(string propertyName, object propertyValue, ResolveValueReferenceContext context)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
			if (propertyValue == null)
				throw new ArgumentNullException("propertyValue");
			if (context == null)
				throw new ArgumentNullException("context");

			Utils.PropertyValueConverter converter = Utils.PropertyValueConverter.GetConverter(propertyName,
				context.SyntaxDetector.DetectPropertySyntax(propertyName));
			string resultValue = converter.ConvertToString(propertyValue);

			// With length 3, "abcdef" becomes "abc". With padding '0', "ab" becomes "ab0", and
			// without padding "ab" stays "ab".
			if (this.length < resultValue.Length)
				return resultValue.Substring(0, this.length);
			
			return
				this.paddingChar.HasValue ?
				resultValue.PadRight(this.length, (char) this.paddingChar) : resultValue;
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

		private int length;
		private char? paddingChar;

		#endregion
	}
}
