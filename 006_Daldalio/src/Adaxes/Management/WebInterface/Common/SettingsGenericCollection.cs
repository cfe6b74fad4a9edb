using System;
using System.Collections;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
	/// <summary>
	/// Typed list of child settings containers; items are stored as TItem while the public surface
	/// uses TIItem.
	/// </summary>
	public class SettingsGenericCollection<TIItem, TItem> : ConfigurationSettingsContainer, IEnumerable
		where TItem : ConfigurationSettingsContainer, TIItem, new()
		where TIItem : class
	{
		#region Fields And Properties

		readonly List<TItem> container = [];

		#endregion

		/// <summary>
		/// Gets the number of elements actually contained in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				return container.Count;
			}
		}

		#region Methods

		/// <summary>
		/// Adds an object to the end of the collection.
		/// </summary>
		/// <param name="item">The object to be added to the end of the collection. The value cannot be null.</param>
		public void Add(TIItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			// Throws InvalidCastException if the item is a TIItem but not a TItem.
			this.container.Add((TItem)item);
		}

		public void Add(object item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			// Untyped overload; the double cast throws unless the object is a TItem.
			Add((TIItem)(TItem)item);
		}

		/// <summary>
		/// Removes all objects from the collection.
		/// </summary>
		public void Clear()
		{
			this.container.Clear();
		}

		/// <summary>
		/// Gets the item with the specified index.
		/// </summary>
		/// <param name="index"></param>
		/// <returns>The item with the specified index.</returns>
		public TIItem GetItem(int index)
		{
			// Out-of-range indexes raise the COM error built here, not
			// ArgumentOutOfRangeException, so COM callers get an HRESULT.
			if (index < 0 || index >= this.container.Count)
			{
				throw new ComExceptionBuilder(unchecked((int)0x80005008), null).CreateException();
			}

			return (TIItem)this.container[index];
		}

		/// <summary>
		/// Removes the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		public void Remove(int index)
		{
			if (index < 0 || index >= this.container.Count)
			{
				throw new ComExceptionBuilder(unchecked((int)0x80005008), null).CreateException();
			}

			this.container.RemoveAt(index);
		}

        public TIItem Create()
        {
            // Creates an item without adding it; call Add to put it in the collection.
            return (TIItem) new TItem();
        }

        protected override void AddChildContainers(IList<ConfigurationSettingsContainer> children)
		{
			if (children == null)
			{
				throw new ArgumentNullException("children");
			}

			// Base children come first, then items in collection order.
			base.AddChildContainers(children);
			foreach (TItem item in this.container)
			{
				children.Add(item);
			}
		}

		#endregion

		public IEnumerator GetEnumerator()
		{
			return this.container.GetEnumerator();
		}
	}
}
