/*
 * Lets a comma-separated string be converted into a DirectoryPropertyNameCollection.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Core.Directory
{
	public class DirectoryPropertyNameCollectionTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;
			
			return base.CanConvertFrom(context, sourceType);
		}
		
		/// <summary>
		/// Splits on commas and drops empty entries, so "cn,,mail" gives cn and mail. Names are not
		/// trimmed, so "cn, mail" keeps " mail" with its space. Non-string or null input yields an
		/// empty collection.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			var result = new DirectoryPropertyNameCollection();

			var s = value as string;
			if (s != null)
			{
				foreach (string propName in s.Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (!string.IsNullOrEmpty(propName))
						result.Add(propName);
				}
			}

			return result;
		}
	}
}
