/*
 * Holds one folder's favorite objects in a list, in insertion order, and exposes them by index and
 * by enumeration through IAdmFavoriteObjects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// The favorite objects of one folder, in the order they were added.
	/// </summary>
	[Serializable]
	internal class AdmFavoriteObjectCollection : IAdmFavoriteObjects
	{
		private readonly List<IAdmFavoriteObject> items = new List<IAdmFavoriteObject>();

		public int Count
		{
			get { return this.items.Count; }
		}

		public void Add(IAdmFavoriteObject favoriteObject)
		{
			// Rejecting null here means enumeration and GetItem never return a null item.
			if (favoriteObject == null)
			{
				throw new ArgumentNullException("favoriteObject");
			}

			this.items.Add(favoriteObject);
		}

		public void Clear()
		{
			this.items.Clear();
		}

		/// <summary>
		/// An index outside 0 to Count-1 throws ArgumentOutOfRangeException from the list.
		/// </summary>
		public IAdmFavoriteObject GetItem(int index)
		{
			return this.items[index];
		}

		public void RemoveAt(int index)
		{
			this.items.RemoveAt(index);
		}

		public IEnumerator GetEnumerator()
		{
			return this.items.GetEnumerator();
		}
	}
}
