/*
 * Converts between a string and a Sid for code that works through TypeConverter. A string source
 * is handed whole to the Sid constructor, and a Sid is written out through its ToString. Every
 * other source or target type goes to the TypeConverter base class, which throws
 * NotSupportedException for conversions it cannot do.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Converts a <see cref="Sid"/> to and from its SDDL string form (S-1-...).
    /// </summary>
    public class SidTypeConverter : TypeConverter
    {
        /// <inheritdoc />
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <inheritdoc />
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        /// <inheritdoc />
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Only a string is parsed, and it is passed on unchanged, so the Sid constructor alone
            // decides how a malformed string is handled.
            if (value is string sddlForm)
            {
                return new Sid(sddlForm);
            }

            return base.ConvertFrom(context, culture, value);
        }

        /// <inheritdoc />
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A null value or a value of another type goes to the base class even when the target
            // is string.
            if (destinationType == typeof(string) && value is Sid sid)
            {
                return sid.ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
