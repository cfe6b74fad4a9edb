/*
 * Type converter that turns a comma-separated string into a TResult collection of TEnum values, so
 * such a collection can be bound from text. CanConvertFrom accepts strings. ConvertFrom splits on
 * commas, drops empty pieces and parses each piece as an enum member.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Core.Directory
{
    public class CommaSeparatedEnumCollectionTypeConverter<TEnum, TResult> : TypeConverter
        where TEnum : Enum
        where TResult : Collection<TEnum>, new()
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
            var result = new TResult();
            var jointData = value as string;
            // Null or non-string input yields an empty collection, not null.
            if (jointData != null)
            {
                foreach (var element in jointData.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Enum.Parse is case-sensitive and throws on an unknown name. For example,
                    // "A,,B" gives [A, B], but "A,X" throws when X is not a member.
                    result.Add((TEnum)Enum.Parse(typeof(TEnum), element));
                }
            }
            return result;
        }
    }
}
