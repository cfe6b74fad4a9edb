namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
	using System;
	using System.ComponentModel;
	using System.Globalization;

	/// <summary>
	/// The directory properties type converter for CreateDirectorySearchModel.
	/// </summary>
	public class DirectoryPropertyNameCollectionTypeConverter : TypeConverter
	{
		/// <summary>Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.</summary>
		/// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
		/// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides a format context. </param>
		/// <param name="sourceType">A <see cref="T:System.Type" /> that represents the type you want to convert from. </param>
		/// <filterpriority>1</filterpriority>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Only strings are accepted besides what the base converter supports, which lets query
			// strings bind to the collection.
			if (sourceType == typeof(string))
			{
				return true;
			}

			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>Converts the given object to the type of this converter, using the specified context and culture information.</summary>
		/// <returns>An <see cref="T:System.Object" /> that represents the converted value.</returns>
		/// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides a format context. </param>
		/// <param name="culture">The <see cref="T:System.Globalization.CultureInfo" /> to use as the current culture. </param>
		/// <param name="value">The <see cref="T:System.Object" /> to convert. </param>
		/// <exception cref="T:System.NotSupportedException">The conversion cannot be performed. </exception>
		/// <filterpriority>1</filterpriority>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// An empty collection is returned for null or non-string input instead of failing.
			var coll = new DirectoryPropertyNameCollection();

			var strVal = value as string;
			if (strVal != null)
			{
				// Splits a comma list; "cn,,mail" yields two names. Entries are not trimmed, so
				// "cn, mail" keeps the leading space.
				var values = strVal.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
				foreach (var item in values)
				{
					// RemoveEmptyEntries already drops empty pieces, so this check never filters
					// anything more.
					if (!string.IsNullOrEmpty(item))
					{
						coll.Add(item);
					}
				}
			}

			return coll;
		}
	}
}
