/*
 * Exposes a panel's child controls as a typed collection of sections and stores nothing itself:
 * every count, lookup, add, remove and copy goes straight to the owner's control collection. The
 * explicit members for the non-generic, concrete-section and interface-section collections forward
 * to the public members, casting interface items to the concrete section type. CreateSection only
 * builds a new section of the requested kind, and that section stays detached until it is passed
 * to Add. Members that cast or enumerate assume every child of the panel is a section.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;
using IntControls = Daldalio.Adaxes.Web.ManageDirectory.Controls;
using IntUI = Daldalio.Adaxes.Web.UI;
using Resources;
using System;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
	/// <summary>
	/// Presents panel's child controls as <see cref="DirectoryObjectSection"/> collection
	/// </summary>
	public class DirectoryObjectSectionCollection : ICollection<DirectoryObjectSection>, ICollection, IDirectoryObjectSectionCollection
	{

		#region Fields

		/// <summary>
		/// The panel whose Controls collection is the only storage. It is set once in the
		/// constructor and is never null.
		/// </summary>
		Panel owner;

		#endregion

		#region Ctor

		/// <summary>
		/// Initializes new instance of DirectoryObjectSectionCollection
		/// </summary>
		public DirectoryObjectSectionCollection(Panel owner)
		{
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}

			this.owner = owner;
		}

		#endregion

		#region ICollection<DirectoryObjectSection> Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		IEnumerator<DirectoryObjectSection> IEnumerable<DirectoryObjectSection>.GetEnumerator()
		{
			return GetEnumerator();
		}

		IEnumerator<IDirectoryObjectSection> IEnumerable<IDirectoryObjectSection>.GetEnumerator()
		{
			return GetEnumerator();
		}

		int ICollection.Count
		{
			get { return Count; }
		}

		object ICollection.SyncRoot
		{
			get { return SyncRoot; }
		}

		bool ICollection.IsSynchronized
		{
			get { return IsSynchronized; }
		}

		void ICollection.CopyTo(Array array, int index)
		{
			CopyTo(array, index);
		}

		int ICollection<DirectoryObjectSection>.Count
		{
			get { return Count; }
		}

		bool ICollection<DirectoryObjectSection>.IsReadOnly
		{
			get { return IsReadOnly; }
		}

		void ICollection<DirectoryObjectSection>.Add(DirectoryObjectSection item)
		{
			Add(item);
		}

		void ICollection<DirectoryObjectSection>.Clear()
		{
			Clear();
		}

		bool ICollection<DirectoryObjectSection>.Contains(DirectoryObjectSection item)
		{
			return Contains(item);
		}

		void ICollection<DirectoryObjectSection>.CopyTo(DirectoryObjectSection[] array, int arrayIndex)
		{
			CopyTo(array, arrayIndex);
		}

		bool ICollection<DirectoryObjectSection>.Remove(DirectoryObjectSection item)
		{
			return Remove(item);
		}

		/// <summary>
		/// Items that implement the interface but are not the concrete section type throw
		/// InvalidCastException here, and also in Contains and Remove below.
		/// </summary>
		void ICollection<IDirectoryObjectSection>.Add(IDirectoryObjectSection item)
		{
			Add((DirectoryObjectSection)item);
		}

		bool ICollection<IDirectoryObjectSection>.Contains(IDirectoryObjectSection item)
		{
			return Contains((DirectoryObjectSection)item);
		}

		void ICollection<IDirectoryObjectSection>.CopyTo(IDirectoryObjectSection[] array, int arrayIndex)
		{
			// An interface-typed array is not a concrete-section array, so this call resolves to
			// the Array overload. That overload copies through the control collection without the
			// bounds checks of the typed overload.
			CopyTo(array, arrayIndex);
		}

		bool ICollection<IDirectoryObjectSection>.Remove(IDirectoryObjectSection item)
		{
			return Remove((DirectoryObjectSection)item);
		}

		#endregion

		#region IDirectoryObjectSectionCollection Members

		/// <summary>
		/// Builds new <see cref="IDirectoryObjectSection"/> instance of specified type
		/// </summary>
		/// <param name="sectionType">Section type</param>
		/// <returns>New <see cref="IDirectoryObjectSection"/> instance</returns>
		public IDirectoryObjectSection CreateSection(DirectoryObjectSectionType sectionType)
		{
			// Unknown section types throw ArgumentOutOfRangeException. The returned section is not
			// yet added to the panel.
			switch (sectionType)
			{
				case DirectoryObjectSectionType.AdditionalPropertiesFormViewSection:
					return new DirectoryObjectAdditionalPropertiesSection();
				case DirectoryObjectSectionType.DetailsViewSection:
					return new DirectoryObjectDetailsViewSection();
				case DirectoryObjectSectionType.FormViewPropertiesSection:
					return new DirectoryObjectFormViewPropertiesSection();
				case DirectoryObjectSectionType.GroupMembersSection:
					return new DirectoryObjectMembersSection();
				case DirectoryObjectSectionType.ParentGroupsSection:
					return new DirectoryObjectParentGroupsSection();

				default:
					throw new ArgumentOutOfRangeException("sectionType");
			}
		}

		#endregion

		#region IDirectoryObjectSectionCollection Members


		public DirectoryObjectSection this[int index]
		{
			get
			{
				// Casts the control at the index. A non-section child throws InvalidCastException,
				// and an out-of-range index fails inside the control collection.
				return (DirectoryObjectSection)this.owner.Controls[index];
			}
		}

		public int Count
		{
			get
			{
				return this.owner.Controls.Count;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return this.owner.Controls.IsReadOnly;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return this.owner.Controls.IsSynchronized;
			}
		}

		public object SyncRoot
		{
			get
			{
				return this.owner.Controls.SyncRoot;
			}
		}

		#endregion

		#region ICollection<DirectoryObjectSection> Members


		public void Add(DirectoryObjectSection item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			this.owner.Controls.Add(item);
		}

		public void Clear()
		{
			this.owner.Controls.Clear();
		}

		public bool Contains(DirectoryObjectSection item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			return this.owner.Controls.Contains(item);
		}

		public void CopyTo(DirectoryObjectSection[] array, int arrayIndex)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}

			if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex");
			}

			// Checks that all sections fit after the offset. With 3 sections, index 2 and array
			// length 4, 2 + 3 = 5 exceeds 4, so it throws before anything is written.
			if (arrayIndex + this.owner.Controls.Count > array.Length)
			{
				throw new ArgumentException(Strings.ErrorIndexInvalidOffset, "array");
			}

			int i = arrayIndex;

			// Children are copied in panel order, and the typed foreach cast throws if a child is
			// not a section.
			foreach (DirectoryObjectSection section in this.owner.Controls)
			{
				array[i] = section;
				i++;
			}

		}

		public void CopyTo(Array array, int index)
		{
			this.owner.Controls.CopyTo(array, index);
		}

		/// <summary>
		/// Yields each child lazily as it is reached, so cast failures surface during enumeration
		/// rather than when the enumerator is requested.
		/// </summary>
		public IEnumerator<DirectoryObjectSection> GetEnumerator()
		{
			foreach (DirectoryObjectSection item in this.owner.Controls)
			{
				yield return item;
			}
		}

		public bool Remove(DirectoryObjectSection item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			int index = 0;

			// Scans linearly with Equals while keeping a running index. Only the first match is
			// removed, and false is returned when nothing matches.
			foreach (DirectoryObjectSection section in this.owner.Controls)
			{
				if (section.Equals( item))
				{
					this.owner.Controls.RemoveAt(index);
					return true;
				}

				index++;
			}

			return false;
		}

		#endregion
	}
}
