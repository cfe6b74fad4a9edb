/*
 * Presents the TabPage children of a TabControl as a list while storing nothing itself; every read
 * and write goes to the owner's Controls collection, whose type check rejects children that are
 * not TabPages. The ITabPage members cast their argument to TabPage and delegate to the typed
 * members, so passing any other ITabPage implementation throws InvalidCastException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	/// <summary>
	/// A collection of TabPages.
	/// </summary>
	public class TabPageCollection : IList<TabPage>, IList<ITabPage>
	{
		private TabControl owner;

		internal TabPageCollection(TabControl owner)
		{
			this.owner = owner;
		}

		#region IEnumerable implementation

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerator<TabPage> GetEnumerator()
		{
			foreach (TabPage page in owner.Controls)
			{
				yield return page;
			}
		}

		#endregion
		
		#region ICollection implementation

		public void Add(TabPage item)
		{
			// Index -1 makes ControlCollection.AddAt append to the end, and going through AddAt
			// keeps the owner's TabPage-only check.
			owner.Controls.AddAt(-1, item);
		}

		public void Clear()
		{
			// Returns early when the owner has no children and leaves the Controls collection
			// alone.
			if (!owner.HasControls())
			{
				return;
			}

			owner.Controls.Clear();
		}

		public bool Contains(TabPage item)
		{
			return owner.Controls.Contains(item);
		}

		public void CopyTo(TabPage[] array, int arrayIndex)
		{
			if (array == null) throw new ArgumentNullException("array");

			foreach (TabPage page in this)
			{
				// Pages are copied in order starting at arrayIndex, so three pages with arrayIndex
				// 2 fill slots 2, 3 and 4; an array that is too short makes SetValue throw.
				array.SetValue(page, arrayIndex++);
			}
		}

		public bool Remove(TabPage item)
		{
			// Returns false without touching Controls when the page is not one of the owner's
			// children.
			if (Contains(item))
			{
				owner.Controls.Remove(item);
				return true;
			}

			return false;
		}

		public int Count
		{
			get
			{
				// Reports 0 without reading Controls.Count when the owner has no children.
				if (owner.HasControls())
				{
					return owner.Controls.Count;
				}
				return 0;
			}
		}

		public bool IsReadOnly
		{
			get { return false; }
		}
		
		#endregion

		#region IList implementation

		public int IndexOf(TabPage item)
		{
			return owner.Controls.IndexOf(item);
		}

		public void Insert(int index, TabPage item)
		{
			owner.Controls.AddAt(index, item);
		}

		public void RemoveAt(int index)
		{
			owner.Controls.RemoveAt(index);
		}

		public TabPage this[int index]
		{
			get
			{
				return (TabPage)owner.Controls[index];
			}
			set
			{
				// Replacing works as remove-then-insert at the same index, so setting index 1 of
				// [A, B, C] to D gives [A, D, C]; an index out of range throws in RemoveAt before
				// anything is inserted.
				this.RemoveAt(index);
				owner.Controls.AddAt(index, value);
			}
		}

		#endregion

		#region IEnumerable<ITabPage> Members

		IEnumerator<ITabPage> IEnumerable<ITabPage>.GetEnumerator()
		{
			foreach (TabPage page in owner.Controls)
			{
				yield return page;
			}
		}

		#endregion

		#region ICollection<ITabPage> Members

		void ICollection<ITabPage>.Add(ITabPage item)
		{
			this.Add((TabPage)item);
		}

		bool ICollection<ITabPage>.Contains(ITabPage item)
		{
			return this.Contains((TabPage)item);
		}

		void ICollection<ITabPage>.CopyTo(ITabPage[] array, int arrayIndex)
		{
			if (array == null) throw new ArgumentNullException("array");

			foreach (TabPage page in this)
			{
				array.SetValue(page, arrayIndex++);
			}
		}

		bool ICollection<ITabPage>.Remove(ITabPage item)
		{
			return Remove((TabPage)item);
		}

		#endregion

		#region IList<ITabPage> Members

		int IList<ITabPage>.IndexOf(ITabPage item)
		{
			return this.IndexOf((TabPage)item);
		}

		void IList<ITabPage>.Insert(int index, ITabPage item)
		{
			this.Insert(index, (TabPage)item);
		}

		ITabPage IList<ITabPage>.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				this[index] = (TabPage)value;
			}
		}

		#endregion
	}
}
