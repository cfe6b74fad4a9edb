/*
 * Turns strings into BitComparisonValue for TypeConverter-based callers, handing the parsing to
 * BitComparisonValue.Parse.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Search
{
    /// <summary>
    /// Converts the "set:reset" text of a flag search condition into a <see cref="BitComparisonValue"/>.
    /// </summary>
    public class BitComparisonValueConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Null yields a default value and any other non-string throws; parse errors come from
            // Parse itself.
            if (value == null)
                return new BitComparisonValue();
            string str = value as string;
            if (str == null)
                throw new NotSupportedException();
            return BitComparisonValue.Parse(str);
        }
    }
}
