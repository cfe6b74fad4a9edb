/*
 * Converts a comma-separated string into a CommaSeparatedStringCollection. The collection's
 * TypeConverter attribute points here, and the JSON converter reuses it for string tokens.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    public class CommaSeparatedStringCollectionTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var result = new CommaSeparatedStringCollection();
            var jointData = value as string;
            // Null or non-string input gives an empty collection.
            if (jointData != null)
            {
                // Pieces are not trimmed, so "a, b" yields "a" and " b". RemoveEmptyEntries
                // already drops the empty piece in "a,,b", so the IsNullOrEmpty check below never
                // rejects anything.
                foreach (var element in jointData.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!string.IsNullOrEmpty(element))
                    {
                        result.Add(element);
                    }
                }
            }
            return result;
        }
    }
}
