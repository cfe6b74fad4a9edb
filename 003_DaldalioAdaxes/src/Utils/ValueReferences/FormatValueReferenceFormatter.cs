using System;
using System.Globalization;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;

namespace Daldalio.Adaxes.Utils.ValueReferences
{
    /// <summary>
    /// Formats date and time values in <see cref="ValueReference"/>.
    /// </summary>
    public class FormatValueReferenceFormatter : ValueReferenceFormatter 
    {
        private string format;
        private bool convertToUtc;

        /// <summary>
        /// Initializes a new instance of the <see cref="FormatValueReferenceFormatter"/> class.
        /// </summary>
        /// <remarks>
        /// This created a formatter with the default value - format string is empty. 
        /// The time is converted to a local time before formatting.
        /// </remarks>
        public FormatValueReferenceFormatter() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormatValueReferenceFormatter"/> class
        /// with the specified format string.
        /// </summary>
        /// <param name="format">The format string.</param>
        /// <remarks>
        /// This created a formatter with the default culture - if the format is empty a date and time 
        /// will be represented by the culture-sensitive short date and long time strings.
        /// The time is converted to a local time before formatting.
        /// </remarks>
        public FormatValueReferenceFormatter(string format)
        {
            this.format = format;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // An empty or null format returns an empty string, so a default formatter adds nothing
            // to the reference text.
            if (string.IsNullOrEmpty(this.format))
            {
                return string.Empty;
            }

            return string.Format(CultureInfo.InvariantCulture, "format[{0}]", EscapeFormatValue(this.format));
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            FormatValueReferenceFormatter other = obj as FormatValueReferenceFormatter;
            if (other == null)
            {
                return false;
            }
            // Null and empty formats compare unequal here, yet GetHashCode hashes them alike. That
            // is allowed, since equal objects still share a hash code.
            return (this.convertToUtc == other.convertToUtc) && (this.format == other.format);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            int result = 397;
            result ^= this.convertToUtc.GetHashCode();
            
            if (!string.IsNullOrEmpty(this.format))
            {
                result ^= this.format.GetHashCode();
            }

            return result;
        }

        /// <summary>
        /// Gets the <see cref="ValueReferenceFormatterOrder"/> of this formatter.
        /// </summary>
        /// <value></value>
        public override ValueReferenceFormatterOrder Order
        {
            get { return ValueReferenceFormatterOrder.Format; }
        }

        /// <summary>
        /// Formats the specified property with the value.
        /// </summary>
        /// <param name="propertyName">The property name.</param>
        /// <param name="propertyValue">The property value.</param>
        /// <param name="context">The context.</param>
        /// <returns>Formatted string</returns>
        /// <exception cref="ArgumentNullException">
        /// Either <paramref name="propertyName"/>, or <paramref name="propertyValue"/>,
        /// or <paramref name="context"/> parameter is null.
        /// </exception>
        public override string FormatValue(string propertyName, object propertyValue, ResolveValueReferenceContext context)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
            ExceptionHelper.ThrowIfNull(propertyValue, "propertyValue");
            ExceptionHelper.ThrowIfNull(context, "context");

            // The keywords are matched without regard to case. Any other format, including null,
            // is treated as a date pattern.
            if (StringComparer.OrdinalIgnoreCase.Equals(this.format, "full"))
            {
                return FormatFull(propertyName, propertyValue, context);
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(this.format, "name"))
            {
                return FormatName(propertyName, propertyValue, context);
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(this.format, "domain"))
            {
                return FormatDomain(propertyName, propertyValue, context);
            }

            return FormatDate(propertyName, propertyValue, context);
        }

        /// <summary>
        /// Gets or sets the format string to use when converting value to string.
        /// </summary>
        /// <value></value>
        /// <remarks>
        /// The format string must be in the following form:
        /// <c>%format[format_string]</c>, where <c>format_string</c> is the format that is specific
        /// to the value being formatted. For the DateTime values this is the custom date and time
        /// format that the <see cref="DateTimeFormatInfo.ShortDatePattern"/> 
        /// and <see cref="DateTimeFormatInfo.LongTimePattern"/> return.
        /// </remarks>
        public string Format
        {
            get { return this.format; }
            set { this.format = value; }
        }

        /// <summary>
        /// Gets or sets if the attribute's value should be converted to utc time if possible
        /// </summary>
        /// <value></value>
        public bool ConvertToUtc
        {
            get { return this.convertToUtc; }
            set { this.convertToUtc = value; }
        }

        private static string FormatFull(string propertyName, object value, ResolveValueReferenceContext context)
        {
            return FormatDefault(propertyName, value, context);
        }

        private static string FormatName(string propertyName, object value, ResolveValueReferenceContext context)
        {
            string strValue = value as string;
            if (strValue != null)
            {
                Ldap.DN dn = ParseDN(strValue);
                if (dn != null)
                {
                    // The leaf RDN value is returned, for example "John" from "CN=John,OU=Users".
                    // Without a DN, text before the last '@' is used instead.
                    return dn.Leaf.Value;
                }

                int index = strValue.LastIndexOf('@');
                if (index >= 0)
                {
                    return strValue.Substring(0, index);
                }
            }

            return FormatDefault(propertyName, value, context);
        }

        private static string FormatDomain(string propertyName, object value, ResolveValueReferenceContext context)
        {
            string strValue = value as string;
            if (strValue != null)
            {
                Ldap.DN dn = ParseDN(strValue);
                if (dn != null)
                {
                    return Transform.ExtractDomainNameFromDN(dn);
                }

                // LastIndexOf is used, so for "a@b@c" the domain is "c". Values that are neither a
                // DN nor contain '@' give an empty string, not the raw value.
                int index = strValue.LastIndexOf('@');
                if (index >= 0)
                {
                    return strValue.Substring(index + 1);
                }
            }

            return string.Empty;
        }

        private string FormatDate(string propertyName, object value, ResolveValueReferenceContext context)
        {
            DateTime dateValue;

            if (value is DateTime)
            {
                DateTime val = (DateTime)value;
                dateValue = val;
                // An Unspecified kind is taken as UTC, matching ModifyBeforeFormatting, so the
                // later conversion treats it as UTC.
                if (dateValue.Kind == DateTimeKind.Unspecified)
                {
                    dateValue = DateTime.SpecifyKind(dateValue, DateTimeKind.Utc);
                }
            }
            else if ((value is IADsLargeInteger) && !AdsLargeInteger.IsNever((IADsLargeInteger)value) && 
                                                    !AdsLargeInteger.IsUnspecified((IADsLargeInteger)value))
            {
                //if value is utc it will be correctly converted to local
                dateValue = DateTime.FromFileTimeUtc(AdsLargeInteger.ToInt64((IADsLargeInteger)value));
            }
            else
            {
                string strValue = value as string;
                // Non-string or empty values are rendered through the attribute syntax first, so
                // that they can be parsed as dates.
                if (string.IsNullOrEmpty(strValue))
                {
                    strValue = context.SyntaxDetector.DetectSyntax(propertyName).ToString(value, LocalizationContext.Current);
                }

                bool isTimestampFormat = AdmDateFormatter.IsTimestampFormat(this.format);

                // The "never" and "unspecified" words map to the DateTime extremes only when a
                // timestamp format is used. Otherwise they fall through to parsing.
                if (isTimestampFormat && StringComparer.OrdinalIgnoreCase.Equals(strValue, "never"))
                {
                    dateValue = DateTime.MaxValue;
                }
                else if (isTimestampFormat && StringComparer.OrdinalIgnoreCase.Equals(strValue, "unspecified"))
                {
                    dateValue = DateTime.MinValue;
                }
                else if (!Syntax.TryParseDateTimeString(strValue, LocalizationContext.Current.CultureInfo, out dateValue))
                {
                    // Text that cannot be parsed as a date is returned as it is, not as an error.
                    return strValue;
                }
            }

            // MaxValue and MinValue skip zone conversion, because a zone shift could overflow the
            // DateTime range, and they stand for the "never" and "unspecified" markers.
            if ((dateValue != DateTime.MaxValue) && (dateValue != DateTime.MinValue))
            {
                dateValue = this.ConvertToUtc ?
                                           LocalizationContext.Current.ConverToUtcDateTime(dateValue) :
                                           LocalizationContext.Current.ConvertToLocalDateTime(dateValue);
            }

            if (string.IsNullOrEmpty(this.format))
            {
                return dateValue.ToString(CultureInfo.CurrentCulture);
            }

            AdmDateFormatter admDateFormatter = new AdmDateFormatter();
            return admDateFormatter.ConvertToString(dateValue, this.format);
        }

        private static string FormatDefault(string propertyName, object value, ResolveValueReferenceContext context)
        {
            return ValueReferenceFormatter.ConvertToString(propertyName, value, context);
        }

        private static Ldap.DN ParseDN(string value)
        {
            try
            {
                // An invalid DN returns null so that callers can try the '@' form instead. Other
                // exception types still propagate.
                return new Ldap.DN(value);
            }
            catch (Ldap.InvalidDNException)
            {
                return null;
            }
        }

        internal static string UnescapeFormatValue(string formatValue)
        {
            if (string.IsNullOrEmpty(formatValue))
            {
                return formatValue;
            }

            // This reverses EscapeFormatValue. The doubled characters let '%' and ']' appear
            // inside "format[...]" without ending the reference.
            return formatValue.Replace("%%", "%").Replace("]]", "]");
        }

        private static string EscapeFormatValue(string formatValue)
        {
            if (string.IsNullOrEmpty(formatValue))
            {
                return formatValue;
            }

            return formatValue.Replace("%", "%%").Replace("]", "]]");
        }
    }
}
