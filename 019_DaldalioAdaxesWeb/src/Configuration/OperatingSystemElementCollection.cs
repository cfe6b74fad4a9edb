using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
    /// <summary>
    /// Represents operating system collection.
    /// </summary>
	public class OperatingSystemElementCollection : ConfigurationElementCollection
	{
        /// <summary>
        /// Adds the specified item to the collection.
        /// </summary>
        /// <param name="item">The item.</param>
		public void Add(OperatingSystemElement item)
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
        /// Removes the specified operating system element from the collection.
        /// </summary>
        /// <param name="item">The item.</param>
		public void Remove(OperatingSystemElement item)
		{
			// Remove only if the element is found in the collection
			if (BaseIndexOf(item) >= 0)
			{
				// BaseRemove takes a key, so the element is converted to its name first.
				BaseRemove(GetElementKey(item));
			}
		}
	
		/// <summary>
		/// When overridden in a derived class, creates a new <see cref="T:System.Configuration.ConfigurationElement"/>.
		/// </summary>
		/// <returns>
		/// A new <see cref="T:System.Configuration.ConfigurationElement"/>.
		/// </returns>
		protected override ConfigurationElement CreateNewElement()
		{
			return new OperatingSystemElement();
		}

        /// <summary>
        /// Gets the element key for a specified configuration element when overridden in a derived class.
        /// </summary>
        /// <param name="element">The <see cref="T:System.Configuration.ConfigurationElement"/> to return the key for.</param>
        /// <returns>
        /// An <see cref="T:System.Object"/> that acts as the key for the specified <see cref="T:System.Configuration.ConfigurationElement"/>.
        /// </returns>
		protected override object GetElementKey(ConfigurationElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			// Keyed by Name alone, so each operating system appears once.
			return ((OperatingSystemElement) element).Name;
		}
	}
}
