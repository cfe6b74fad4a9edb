/*
 * Formats a date-time property value as text for a value reference. FormatValue first turns the
 * input into a DateTime. The input can be a DateTime, a large-integer file time, or a string; any
 * other value is converted to text first. Unless the result is the Max or Min sentinel, it is
 * shifted to UTC or local time through LocalizationContext.Current. It is then rendered with the
 * current culture or with AdmDateFormatter. ToString writes the format as "format[...]" with
 * percent signs and closing brackets doubled, and UnescapeFormatValue undoes that doubling.
 */
using System;
using System.Globalization;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
	public class DateTimeValueReferenceFormatting : ValueReferenceFormatting
	{
		public DateTimeValueReferenceFormatting()
		{
		}

		public DateTimeValueReferenceFormatting(string format)
		{
			this.format = format;
		}

		#region Public methods

		public override string ToString()
		{
			// A null or empty format gives an empty string. For example, format "dd]%" becomes
			// "format[dd]]%%]".
			if (!string.IsNullOrEmpty(this.format))
				return string.Format(CultureInfo.InvariantCulture, "format[{0}]", EscapeFormatValue(this.format));
			return string.Empty;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (ReferenceEquals(this, obj))
				return true;

			DateTimeValueReferenceFormatting vrFormatting =
				obj as DateTimeValueReferenceFormatting;
			
			if (vrFormatting == null)
				return false;

			return
				this.convertToUtc.Equals(vrFormatting.convertToUtc) &&
				this.format == vrFormatting.format;
		}

		public override int GetHashCode()
		{
			// The format is mixed into the hash only when it is non-empty, so a null format and an
			// empty format hash alike.
			int code = 397 ^ convertToUtc.GetHashCode();
			if (!string.IsNullOrEmpty(this.format))
				code ^= this.format.GetHashCode();
			
			return code;
		}

		public override string FormatValue(string propertyName, object propertyValue, ResolveValueReferenceContext context)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
			if (propertyValue == null)
				throw new ArgumentNullException("propertyValue");
			if (context == null)
				throw new ArgumentNullException("context");

			DateTime resultValue;
			if (propertyValue is DateTime)
			{
				resultValue = (DateTime) propertyValue;
				// An unspecified kind is taken as UTC, so the later local or UTC conversion has a
				// defined starting point.
				if (resultValue.Kind == DateTimeKind.Unspecified)
					resultValue = DateTime.SpecifyKind(resultValue, DateTimeKind.Utc);
			}
			else
			{
				Interop.Adsi.DataTypes.IADsLargeInteger largeInteger =
					propertyValue as Interop.Adsi.DataTypes.IADsLargeInteger;
				// A large integer that is neither the never marker nor the unspecified marker is
				// read as a UTC file time. The two markers fall through to the string path below.
				if (largeInteger != null &&
					!Adsi.AdsLargeInteger.IsNever(largeInteger) &&
					!Adsi.AdsLargeInteger.IsUnspecified(largeInteger))
					resultValue = DateTime.FromFileTimeUtc(Adsi.AdsLargeInteger.ToInt64(largeInteger));
				else
				{
					string stringValue = propertyValue as string;

					// Non-string values and empty strings are turned into text by the converter
					// chosen from the property's detected syntax.
					if (string.IsNullOrEmpty(stringValue))
					{
						Utils.PropertyValueConverter converter = Utils.PropertyValueConverter.GetConverter(propertyName,
							context.SyntaxDetector.DetectPropertySyntax(propertyName));
						stringValue = converter.ConvertToString(propertyValue);
					}

					// With a timestamp format, the words never and unspecified (in any case) map
					// to DateTime.MaxValue and DateTime.MinValue. Any other text that does not
					// parse as a date is returned unchanged.
					bool isTimestamp = AdmDateFormatter.IsTimestampFormat(this.format);
					if (isTimestamp && StringComparer.OrdinalIgnoreCase.Equals(stringValue, "never"))
						resultValue = DateTime.MaxValue;
					else if (isTimestamp && StringComparer.OrdinalIgnoreCase.Equals(stringValue, "unspecified"))
						resultValue = DateTime.MinValue;
					else if(!Utils.PropertyValueConverter.TryParseDateTimeString(stringValue, out resultValue))
						return stringValue;
				}
			}
			
			// Max and Min values are passed on without any time-zone conversion.
			if (resultValue != DateTime.MaxValue && resultValue != DateTime.MinValue)
			{
				if (this.ConvertToUtc)
					resultValue = LocalizationContext.Current.ConverToUtcDateTime(resultValue);
				else
					resultValue = LocalizationContext.Current.ConvertToLocalDateTime(resultValue);
			}

			if (string.IsNullOrEmpty(this.format))
				return resultValue.ToString(CultureInfo.CurrentCulture);

			AdmDateFormatter dateFormatter = new AdmDateFormatter();
			return dateFormatter.ConvertToString(resultValue, this.format);
		}

		#endregion

		#region Public properties

		public string Format
		{
			get { return this.format; }
			set { this.format = value; }
		}

		public bool ConvertToUtc
		{
			get
			{
				return this.convertToUtc;
			}
			set
			{
				this.convertToUtc = value;
			}
		}

		#endregion

		#region Internal methods

		/// <summary>
		/// Reverses EscapeFormatValue: "%%" becomes "%" and "]]" becomes "]". Null or empty input
		/// is returned as is.
		/// </summary>
		internal static string UnescapeFormatValue(string formatValue)
		{
			if (string.IsNullOrEmpty(formatValue))
				return formatValue;

			return
				formatValue
					.Replace("%%", "%")
					.Replace("]]", "]");
		}

		static string EscapeFormatValue(string formatValue)
		{
			if (string.IsNullOrEmpty(formatValue))
				return formatValue;

			return
				formatValue
					.Replace("%", "%%")
					.Replace("]", "]]");
		}

		#endregion

		#region Private fields

		private string format;
		private bool convertToUtc;

		#endregion
	}
}
