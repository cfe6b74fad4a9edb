using System;
using System.Configuration;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Configuration
{
	/// <summary>
	/// Represents a collection of object type to icon relations.
	/// </summary>
	public class ObjectTypeIconElementCollection : ConfigurationElementCollection
	{
		/// <summary>
		/// Gets an icon name for the specified icon type. 
		/// </summary>
		/// <param name="iconType">Type of the icon.</param>
		/// <value>
		/// An icon name defined in the configuration file for the specified <paramref name="iconType"/>
		/// type or <c>null</c> if such icon type is not in the collection.
		/// </value>
		public string this[ObjectTypeIconType iconType]
		{
			// The key is the boxed enum value, matching GetElementKey, so a lookup needs no
			// conversion.
			get
			{
				ObjectTypeIconElement iconElement = 
					(ObjectTypeIconElement) BaseGet(iconType);
				// A type with no configured icon yields null instead of throwing.
				if (iconElement == null)
				{
					return null;
				}

				return iconElement.Icon;
			}
		}

		/// <summary>
		/// Adds the specified icon element to the collection.
		/// </summary>
		/// <param name="element">An icon element to add.</param>
		public void Add(ObjectTypeIconElement element)
		{
			BaseAdd(element);
		}

		/// <summary>
		/// Clears the current collection.
		/// </summary>
		public void Clear()
		{
			BaseClear();
		}

		/// <summary>
		/// Removes the specified icon element from the collection.
		/// </summary>
		/// <param name="iconElement">The element to remove.</param>
		public void Remove(ObjectTypeIconElement iconElement)
		{
			// Remove only if the element is found in the collection.
			if (BaseIndexOf(iconElement) >= 0)
			{
				// BaseRemove takes a key, so the element is converted to its type key.
				BaseRemove(GetElementKey(iconElement));
			}
		}

		/// <summary>
		/// When overridden in a derived class, creates a new 
		/// <see cref="T:System.Configuration.ConfigurationElement"/>.
		/// </summary>
		/// <returns>
		/// A new <see cref="T:System.Configuration.ConfigurationElement"/>.
		/// </returns>
		protected override ConfigurationElement CreateNewElement()
		{
			return new ObjectTypeIconElement();
		}

		/// <summary>
		/// Gets the element key for a specified configuration element when overridden in a 
		/// derived class.
		/// </summary>
		/// <param name="element">The <see cref="T:System.Configuration.ConfigurationElement"/> to return the 
		/// key for.</param>
		/// <returns>
		/// An <see cref="T:System.Object"/> that acts as the key for the specified 
		/// <see cref="T:System.Configuration.ConfigurationElement"/>.
		/// </returns>
		protected override object GetElementKey(ConfigurationElement element)
		{
			ObjectTypeIconElement iconElement = (ObjectTypeIconElement) element;
			// Keyed by icon type alone, so the collection holds at most one icon per
			// ObjectTypeIconType value.
			return iconElement.Type;
		}
	}
}
