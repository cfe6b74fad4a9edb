/*
 * Lets a TypeConverter turn strings into list-view anchors through ListViewAnchor.TryParse, for
 * example "itemId:42" into an item-id anchor with id 42. Unparsable strings and non-string values
 * go to the base converter, which throws NotSupportedException.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Anchors
{
	public class ListViewAnchorTypeConverter : TypeConverter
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
			string anchorString = value as string;
			ListViewAnchor result;
			if (anchorString != null && ListViewAnchor.TryParse(anchorString, out result))
			{
				return result;
			}
			return base.ConvertFrom(context, culture, value);
		}
	}
}
