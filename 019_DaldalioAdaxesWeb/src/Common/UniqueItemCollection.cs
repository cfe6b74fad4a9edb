/*
 * Keeps a set of items with no duplicates behind the ICollection<T> interface. Each item is stored
 * as a key of an inner dictionary, so membership, add and remove all use the comparer supplied.
 * Adding an item that is already present does nothing. Enumeration, CopyTo and ToArray all read
 * the dictionary's keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common
{
	public class UniqueItemCollection<T> : ICollection<T>
	{
		public UniqueItemCollection(int capacity, IEqualityComparer<T> comparer)
		{
			// Capacity only presizes the dictionary; the comparer decides which items count as
			// equal, e.g. StringComparer.OrdinalIgnoreCase makes "cn" and "CN" one item.
			innerDictionary = new Dictionary<T, bool>(capacity, comparer);
		}


		public UniqueItemCollection(IEqualityComparer<T> comparer)
		{
			innerDictionary = new Dictionary<T, bool>(comparer);
		}


		#region ICollection<T> Members

		public void Add(T item)
		{
			// Checking first turns a duplicate into a silent no-op, where Dictionary.Add would
			// throw.
			if (!innerDictionary.ContainsKey(item))
				innerDictionary.Add(item, false);
		}


		public void Clear()
		{
			innerDictionary.Clear();
		}


		public bool Contains(T item)
		{
			return innerDictionary.ContainsKey(item);
		}


		public void CopyTo(T[] array, int arrayIndex)
		{
			innerDictionary.Keys.CopyTo(array, arrayIndex);
		}


		public bool Remove(T item)
		{
			return innerDictionary.Remove(item);
		}

		#endregion


		#region ICollection<T> Members

		public int Count
		{
			get
			{
				return innerDictionary.Count;
			}
		}

		#endregion


		#region ICollection<T> Members

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		#endregion


		#region IEnumerable<T> Members

		public IEnumerator<T> GetEnumerator()
		{
			return innerDictionary.Keys.GetEnumerator();
		}

		#endregion


		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion


		public void AddRange(ICollection<T> items)
		{
			if (items == null)
				throw new ArgumentNullException("items");

			foreach (T item in items)
				Add(item);
		}


		public T[] ToArray()
		{
			T[] items = new T[innerDictionary.Count];
			innerDictionary.Keys.CopyTo(items, 0);
			return items;
		}


		private Dictionary<T, bool> innerDictionary;
	}
}
