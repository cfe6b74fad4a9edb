using System;
using System.ComponentModel;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Search
{
    /// <summary>
    /// Converts the serialized text of a time stamp search condition ("flag;lower;upper") into a
    /// <see cref="TimeStampSearchValue"/>; converting back to text uses the value's own form.
    /// </summary>
    public class TimeStampSearchValueConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null)
                return new TimeStampSearchValue();
            string str = value as string;
            if (str == null)
                throw new NotSupportedException();
            return TimeStampSearchValue.Parse(str);
        }
    }
}
