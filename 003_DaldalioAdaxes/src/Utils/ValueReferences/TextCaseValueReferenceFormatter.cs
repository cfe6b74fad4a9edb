using System;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	/// <summary>
	/// Implements a special <see cref="ValueReferenceFormatter"/> that converts specified value
	/// to upper or lower case string representation.
	/// </summary>
	public class TextCaseValueReferenceFormatter : ValueReferenceFormatter
	{
		#region Public
		/// <summary>
		/// Only these two shared instances exist, because the constructor is private. Equals still
		/// compares by formatting type.
		/// </summary>
		private static readonly TextCaseValueReferenceFormatter toLowerFormatter
			= new TextCaseValueReferenceFormatter(TextCaseValueReferenceFormatterType.ToLowerCase);
		private static readonly TextCaseValueReferenceFormatter toUpperFormatter
			= new TextCaseValueReferenceFormatter(TextCaseValueReferenceFormatterType.ToUpperCase);

		private TextCaseValueReferenceFormatter(TextCaseValueReferenceFormatterType formattingType)
		{
			this.formattingType = formattingType;
		}
		
		/// <summary>
		/// Returns a string object of the corresponding <see cref="TextCaseValueReferenceFormatterType"/>.
		/// string "lower" for lower case formatter and "upper" - for the upper.
		/// </summary>
		/// <returns>The string object of the corresponding formatter.</returns>
		public override string ToString()
		{
			// Any type other than ToLowerCase is reported as "upper".
			return (formattingType == TextCaseValueReferenceFormatterType.ToLowerCase ? "lower" : "upper");
		}

		/// <summary>
		/// Determines whether the specified object is equal to this instance.
		/// </summary>
		/// <param name="obj">Other object to compare with this instance.</param>
		/// <returns>True if the objects are equals, otherwise, returns False.</returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (this == obj)
			{
				return true;
			}

			TextCaseValueReferenceFormatter other = obj as TextCaseValueReferenceFormatter;

			if (other == null)
			{
				return false;
			}

			return (this.formattingType == other.formattingType);
		}

		/// <summary>
		/// Returns a hash code of the current formatter instance.
		/// </summary>
		/// <returns>A hash code of the current instance.</returns>
		public override int GetHashCode()
		{
			// The hash depends only on the formatting type, consistent with Equals.
			return 1608381629 ^ this.formattingType.GetHashCode();
		}

		#endregion

		#region ValueReferenceFormatter members

		/// <summary>
		/// Implements the formatter-order type. This member is overridden in derivatives.
		/// </summary>
		public override ValueReferenceFormatterOrder Order
		{
			get { return ValueReferenceFormatterOrder.TextCase; }
		}

		/// <summary>
		/// Formats the <paramref name="propertyValue"/> in the previously specified string representaion.
		/// </summary>
		/// <param name="propertyName">Property name of the processed value. Cannot be empty.</param>
		/// <param name="propertyValue">Property value, can be of any type (syntax detection is provided by the <paramref name="context"/>) with not <see langword="null"/>.</param>
		/// <param name="context"><see cref="ResolveValueReferenceContext"/> object that
		/// specifies the context of the value references resolution.</param>
		/// <returns>String representation of the given <paramref name="propertyValue"/> with the specified case.</returns>
		/// <exception cref="ArgumentNullException">
		/// The <paramref name="propertyName"/> is <see langword="null"/> or empty. The
		/// and the <paramref name="propertyValue"/> is <see langword="null"/>. The
		/// <paramref name="context"/> is <see langword="null"/>.
		/// </exception>
		public override string FormatValue(string propertyName, object propertyValue, ResolveValueReferenceContext context)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
			if (propertyValue == null)
			{
				throw new ArgumentNullException("propertyValue");
			}
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// Formats through the property's syntax first, then changes case with invariant rules,
			// so the result does not depend on the current culture.
			string str = context.SyntaxDetector.DetectSyntax(propertyName).ToString(propertyValue, LocalizationContext.Current);
			return (this.formattingType == TextCaseValueReferenceFormatterType.ToLowerCase) 
				? str.ToLowerInvariant() : str.ToUpperInvariant();
		}

		#endregion

		#region Internal

		/// <summary>
		/// Returns the <see cref="TextCaseValueReferenceFormatterType"/>.ToLowerCase formatter.
		/// </summary>
		public static TextCaseValueReferenceFormatter ToLowerFormatter
		{
			get { return toLowerFormatter; }
		}

		/// <summary>
		/// Returns the <see cref="TextCaseValueReferenceFormatterType"/>.ToUpperCase formatter.
		/// </summary>
		public static TextCaseValueReferenceFormatter ToUpperFormatter
		{
			get { return toUpperFormatter; }
		}

		#endregion
		
		#region Class Members

		/// <summary>
		/// Type of the formatting that the formatter should bring the value to.
		/// </summary>
		private readonly TextCaseValueReferenceFormatterType formattingType;

		/// <summary>
		/// Provides the <see cref="TextCaseValueReferenceFormatterType"/> used by the formatter.
		/// </summary>
		public TextCaseValueReferenceFormatterType FormattingType
		{
			get { return this.formattingType; }
		}

		#endregion
		
	}
}
