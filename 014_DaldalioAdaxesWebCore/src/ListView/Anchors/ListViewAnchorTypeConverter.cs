using System;
using System.ComponentModel;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Core.ListView.Anchors
{
    /// <summary>
    /// Конвертер типов для <see cref="ListViewAnchor" />.
    /// </summary>
    public class ListViewAnchorTypeConverter : TypeConverter
    {
        /// <summary>
        /// Determines whether this instance [can convert from] the specified context.
        /// </summary>
        /// <param name="context">Описывает контекст конвертера.</param>
        /// <param name="sourceType">Тип значения, которое нужно преобразовать.</param>
        /// <returns>
        /// <c>true</c> if this instance [can convert from] the specified context; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Strings are accepted so that route and query values can bind to ListViewAnchor.
            if (sourceType == typeof (string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Converts from string to ListViewAnchor.
        /// </summary>
        /// <param name="context">Описывает контекст конвертера.</param>
        /// <param name="culture">Текущая культура.</param>
        /// <param name="value">Преобразуемое значение.</param>
        /// <returns>
        /// An <see cref="object" /> that represents the converted <paramref name="value" />.
        /// </returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = value as string;
			ListViewAnchor result;
            // Unparsable strings fall through to the base class, which throws
            // NotSupportedException instead of returning null.
            if (s != null && ListViewAnchor.TryParse(s, out result))
            {
                return result;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
