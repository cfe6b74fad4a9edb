/*
 * Formats a property value as upper-case or lower-case text for a value reference. The constructor
 * is private, so the two shared instances ToLowerFormatting and ToUpperFormatting are the only
 * ones, and ToString names them "lower" or "upper". FormatValue turns the value into text with the
 * converter chosen from the property's syntax, then changes its case with invariant-culture rules.
 */
using System;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	public class StringValueReferenceFormatting : ValueReferenceFormatting
	{
		#region Construction

		private StringValueReferenceFormatting(StringValueReferenceFormattingType formattingType)
		{
			this.formattingType = formattingType;
		}
		#endregion

		#region Public methods

		static readonly StringValueReferenceFormatting toLowerFormatting = new StringValueReferenceFormatting(
			StringValueReferenceFormattingType.ToLowerCase);
		public static StringValueReferenceFormatting ToLowerFormatting
		{
			get
			{
				return toLowerFormatting;
			}
		}

		static readonly StringValueReferenceFormatting toUpperFormatting = new StringValueReferenceFormatting(
			StringValueReferenceFormattingType.ToUpperCase);
		public static StringValueReferenceFormatting ToUpperFormatting
		{
			get
			{
				return toUpperFormatting;
			}
		}

		public override string ToString()
		{
			// Any formatting type other than ToLowerCase prints as "upper".
			return this.formattingType == StringValueReferenceFormattingType.ToLowerCase ?
				"lower" : "upper";
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (ReferenceEquals(obj, this))
				return true;

			StringValueReferenceFormatting strFormatting =
				obj as StringValueReferenceFormatting;
			
			if (strFormatting == null)
				return false;

			return
				this.formattingType == strFormatting.formattingType;
		}

		public override int GetHashCode()
		{
			// The hash depends only on the formatting type, which matches Equals comparing only
			// that field.
			return 0x5FDDF4BD ^ this.formattingType.GetHashCode();
		}

		public override string FormatValue(string propertyName, object propertyValue,
			ResolveValueReferenceContext context)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
			if (propertyValue == null)
				throw new ArgumentNullException("propertyValue");
			if (context == null)
				throw new ArgumentNullException("context");

			Utils.PropertyValueConverter converter = Utils.PropertyValueConverter.GetConverter(propertyName,
				context.SyntaxDetector.DetectPropertySyntax(propertyName));
			string result = converter.ConvertToString(propertyValue);

			// Invariant casing gives the same result whatever the current culture is. For example,
			// "I" always lowers to "i".
			return this.formattingType == StringValueReferenceFormattingType.ToLowerCase ?
				result.ToLowerInvariant() : result.ToUpperInvariant();
		}
		#endregion

		#region Public properties

		public StringValueReferenceFormattingType FormattingType
		{
			get { return this.formattingType; }
		}
		#endregion

		#region Private fields

		private StringValueReferenceFormattingType formattingType;

		#endregion
	}
}
