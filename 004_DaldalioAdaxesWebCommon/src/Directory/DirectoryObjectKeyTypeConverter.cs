using System;
using System.ComponentModel;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Common.Directory
{
	/// <summary>
	/// Converts strings to <see cref="DirectoryObjectKey"/> instances.
	/// </summary>
	public class DirectoryObjectKeyTypeConverter : TypeConverter
	{
		/// <summary>
		/// <see cref="TypeConverter.CanConvertFrom(ITypeDescriptorContext, Type)"/>
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// <see cref="TypeConverter.ConvertFrom(ITypeDescriptorContext, CultureInfo, object)"/>
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Only strings are handled here; any other source type goes to the base converter.
			string str = value as string;
			if (str != null)
				return DirectoryObjectKey.Parse(str);
			return base.ConvertFrom(context, culture, value);
		}
	}
}
