using System;
using System.Configuration;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Configuration
{
	/// <summary>
	/// Represents the collection of the report types block elements.
	/// </summary>
	public class ReportElementCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new ReportElement();
		}

		protected override object GetElementKey(ConfigurationElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			// Only Key is used here, even though Type is also marked IsKey.
			return ((ReportElement)element).Key;
		}


		/// <summary>
		/// Adds the specified item to the collection.
		/// </summary>
		/// <param name="item">The item.</param>
		public void Add(ReportElement item)
		{
			BaseAdd(item);
		}

		/// <summary>
		/// Clears the collection.
		/// </summary>
		public void Clear()
		{
			BaseClear();
		}

		/// <summary>
		/// Gets a report type to an item with the specified key.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		public ReportElement Get(string key)
		{
			// A null or empty key throws; a key that is not present yields null.
			ExceptionHelper.ThrowIfNullOrEmpty(key, "key");

			return (ReportElement)BaseGet(key);
		}

		/// <summary>
		/// Removes the specified report type element from the collection.
		/// </summary>
		/// <param name="item">The item.</param>
		public void Remove(ReportElement item)
		{
			// Remove only if the element is found in the collection
			if (BaseIndexOf(item) >= 0)
			{
				// BaseRemove takes a key, so the element is converted to its Key.
				BaseRemove(GetElementKey(item));
			}
		}
	}

}
