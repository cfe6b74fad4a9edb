/*
 * A set exposed as ICollection<T> and stored as the keys of a Dictionary whose bool values are
 * never read, so membership and duplicate checks follow the supplied comparer.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Directory
{
	public class UniqueItemCollection<T> : ICollection<T>
	{
		#region Constructors
		public UniqueItemCollection(int capacity, IEqualityComparer<T> comparer)
		{
			innerDictionary = new Dictionary<T, bool>(capacity, comparer);
		}
		public UniqueItemCollection(IEqualityComparer<T> comparer)
		{
			innerDictionary = new Dictionary<T, bool>(comparer);
		}
		#endregion


		#region ICollection<T> Members
		/// <summary>
		/// Duplicates are ignored without error and the first spelling is kept. With an ordinal
		/// ignore-case comparer, adding "cn" then "CN" leaves only "cn".
		/// </summary>
		public void Add(T item)
		{
			if (!innerDictionary.ContainsKey(item))
			{
				innerDictionary.Add(item, false);
			}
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
		public int Count
		{
			get { return innerDictionary.Count; }
		}
		public bool IsReadOnly
		{
			get { return false; }
		}
		#endregion

		#region IEnumerable<T> Members
		public IEnumerator<T> GetEnumerator()
		{
			return innerDictionary.Keys.GetEnumerator();
		}
		#endregion

		#region IEnumerable Members
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion


		#region Public methods
		/// <summary>
		/// A null items collection throws ArgumentNullException, and duplicates inside items are
		/// collapsed through Add.
		/// </summary>
		public void AddRange(ICollection<T> items)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}
			foreach (T item in items)
			{
				Add(item);
			}
		}
		/// <summary>
		/// Returns a copy, so later changes to the collection do not affect the returned array.
		/// </summary>
		public T[] ToArray()
		{
			T[] result = new T[innerDictionary.Count];
			innerDictionary.Keys.CopyTo(result, 0);
			return result;
		}
		#endregion

		#region Private fields
		private Dictionary<T, bool> innerDictionary;
		#endregion
	}
}
