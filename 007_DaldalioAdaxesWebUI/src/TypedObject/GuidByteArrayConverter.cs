/*
 * Converts GUID text to the 16-byte array form and back through the TypeConverter pattern; any
 * other source or destination type goes to the base class.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Daldalio.Adaxes.TypedObject
{
    /// <summary>
    /// Converts between the text of a GUID and the 16-byte array that a directory stores it as
    /// (objectGUID and the like), for search values entered as text.
    /// </summary>
    public class GuidByteArrayConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string str = value as string;
            if (str != null)
            {
                // Trim allows surrounding spaces. Text that Guid cannot parse throws instead of
                // falling back. ToByteArray reverses the first three groups, so "00112233-…"
                // starts with bytes 33 22 11 00.
                return new Guid(str.Trim()).ToByteArray();
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            byte[] bytes = value as byte[];
            if (destinationType == typeof(string) && bytes != null)
            {
                // A byte array that is not 16 long makes the Guid constructor throw. "D" gives
                // hyphenated digits without braces.
                return new Guid(bytes).ToString("D", CultureInfo.InvariantCulture);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
