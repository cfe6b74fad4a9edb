using System;
using System.ComponentModel;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Search
{
    /// <summary>
    /// Converts the day count text of a "days ago" search condition into a <see cref="DaysAgoSearchValue"/>.
    /// </summary>
    public class DaysAgoSearchValueConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null)
                return new DaysAgoSearchValue();
            string str = value as string;
            if (str == null)
                throw new NotSupportedException();
            return DaysAgoSearchValue.Parse(str);
        }
    }
}
