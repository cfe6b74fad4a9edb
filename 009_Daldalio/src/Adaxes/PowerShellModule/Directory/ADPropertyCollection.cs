using System;
using System.Collections;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	/// <summary>
	/// Holds properties keyed by name, compared case-insensitively, so "Mail" and "mail" denote the
	/// same property and at most one of them is kept.
	/// </summary>
	public class ADPropertyCollection : ICollection<ADProperty>
	{
		private readonly Dictionary<string, ADProperty> properties =
			new Dictionary<string, ADProperty>(StringComparer.OrdinalIgnoreCase);

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerator<ADProperty> GetEnumerator()
		{
			// Enumeration order follows the dictionary, not any directory or schema order.
			return properties.Values.GetEnumerator();
		}

		/// <summary>
		/// Adds the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		public void Add(ADProperty item)
		{
			if (item == null) throw new ArgumentNullException("item");
			// A second property whose name differs only by case throws ArgumentException here; use
			// SetProperty to replace instead.
			properties.Add(item.Name, item);
		}

		public void Clear()
		{
			properties.Clear();
		}

		/// <summary>
		/// Determines whether the specified item contains in collection.
		/// </summary>
		/// <param name="item">The item.</param>
		public bool Contains(ADProperty item)
		{
			if (item == null) throw new ArgumentNullException("item");
			// Matches by value equality over all entries, so this is a linear scan, unlike
			// Contains(string).
			return properties.ContainsValue(item);
		}

		/// <summary>
		/// Determines whether this collection contains the property with the specified name.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		public bool Contains(string propertyName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
			return properties.ContainsKey(propertyName);
		}

		public void CopyTo(ADProperty[] array,int arrayIndex)
		{
			properties.Values.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Removes the specified item.
		/// </summary>
		/// <param name="item">The item.</param>
		public bool Remove(ADProperty item)
		{
			if (item == null) throw new ArgumentNullException("item");
			if (!Contains(item))
				return false;
			// Removes by name, which is only correct because Contains(item) just confirmed this
			// exact item is stored.
			properties.Remove(item.Name);
			return true;
		}

		public int Count
		{
			get
			{
				return properties.Count;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the <see cref="Daldalio.Adaxes.PowerShellModule.Directory.ADProperty"/> with the specified property name.
		/// </summary>
		public ADProperty this[string propertyName]
		{
			get
			{
				ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
				ADProperty property;
				// Returns null for an unknown name rather than throwing, unlike a plain dictionary
				// indexer.
				return (!properties.TryGetValue(propertyName, out property)) ? null : property;
			}
		}

		/// <summary>
		/// Removes the property with the specified name. If the property doesn't exist, returns false.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		public bool Remove(string propertyName)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");
			return properties.Remove(propertyName);
		}

		/// <summary>
		/// Sets the given property value.
		/// </summary>
		/// <param name="property">The property.</param>
		public void SetProperty(ADProperty property)
		{
			if (property == null) throw new ArgumentNullException("property");
			// Inserts or replaces by name, so it never throws on a duplicate the way Add does.
			properties[property.Name] = property;
		}
	}
}
