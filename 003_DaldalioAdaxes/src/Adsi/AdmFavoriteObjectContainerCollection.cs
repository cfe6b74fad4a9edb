/*
 * Holds the child containers of one favorites container, keyed case-insensitively by each child's
 * Id and reachable either by key or by position. Add is the one path that checks structure: it
 * rejects the owning container itself and any container whose subtree already holds the owner, so
 * parent and child links cannot form a loop. The owner is fixed at construction. The owner and the
 * children are written and read back through ISerializable. The deserialization constructor adds
 * children straight to the inner collection, without those checks.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	[Serializable]
	internal class AdmFavoriteObjectContainerCollection : IAdmFavoriteObjectContainers, IEnumerable, ISerializable
	{
		/// <summary>
		/// Key lookup for children uses ordinal, case-insensitive comparison, so Ids that differ
		/// only in letter case collide, and the base class throws ArgumentException on the second
		/// add.
		/// </summary>
		private class ContainerCollection : KeyedCollection<string, IAdmFavoriteObjectContainer>
		{
			public ContainerCollection() : base(StringComparer.OrdinalIgnoreCase)
			{
			}
			protected override string GetKeyForItem(IAdmFavoriteObjectContainer item)
			{
				if (item == null)
				{
					throw new ArgumentNullException("item");
				}
				// Every stored item must also implement IAdmFavoriteObjectContainer2, otherwise
				// this cast throws InvalidCastException when the item is added.
				return ((IAdmFavoriteObjectContainer2)item).Id;
			}
		}

		private AdmFavoriteObjectContainerCollection.ContainerCollection innerCollection = new AdmFavoriteObjectContainerCollection.ContainerCollection();

		/// <summary>
		/// The container that owns this collection; the public constructor guarantees it is not
		/// null.
		/// </summary>
		private AdmFavoriteObjectContainer parentContainer;

		private const string keyChildContainers = "ChildContainers";

		private const string keyParentContainer = "ParentContainer";

		public int Count
		{
			get
			{
				return this.innerCollection.Count;
			}
		}

		public AdmFavoriteObjectContainerCollection(AdmFavoriteObjectContainer parentContainer)
		{
			if (parentContainer == null)
			{
				throw new ArgumentNullException("parentContainer");
			}
			this.parentContainer = parentContainer;
		}

		protected AdmFavoriteObjectContainerCollection(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}
			object[] array = (IAdmFavoriteObjectContainer[])info.GetValue("ChildContainers", typeof(IAdmFavoriteObjectContainer[]));
			for (int i = 0; i < array.Length; i++)
			{
				object value = array[i];
				this.innerCollection.Add((IAdmFavoriteObjectContainer)value);
			}
			this.parentContainer = (AdmFavoriteObjectContainer)info.GetValue("ParentContainer", typeof(AdmFavoriteObjectContainer));
		}

		public void Add(IAdmFavoriteObjectContainer favObjItem)
		{
			if (favObjItem == null)
			{
				throw new ArgumentNullException("favObjItem");
			}
			// Reference comparison, so a container cannot become its own child.
			if (this.parentContainer == favObjItem)
			{
				throw new ArgumentException(Strings.ErrorFavoitesContainerCanNotBeChild);
			}
			// Searches the new item's subtree for the owner; finding it means the owner already
			// sits below the item, so adding the item would close a cycle.
			if (AdmFavoriteObjectContainerCollection.IsDescendant(favObjItem, this.parentContainer))
			{
				throw new ArgumentException(Strings.ErrorFavoritesContainerCanNotBeDescedant);
			}
			this.innerCollection.Add(favObjItem);
		}

		public void Clear()
		{
			this.innerCollection.Clear();
		}

		/// <summary>
		/// Depth-first search that returns true when itemToCheck appears anywhere below parent,
		/// comparing by reference; recursion depth grows with the depth of the tree.
		/// </summary>
		private static bool IsDescendant(IAdmFavoriteObjectContainer parent, IAdmFavoriteObjectContainer itemToCheck)
		{
			for (int i = 0; i < parent.ChildContainers.Count; i++)
			{
				IAdmFavoriteObjectContainer item = parent.ChildContainers.GetItem(i);
				if (item == itemToCheck)
				{
					return true;
				}
				if (AdmFavoriteObjectContainerCollection.IsDescendant(item, itemToCheck))
				{
					return true;
				}
			}
			return false;
		}

		public IAdmFavoriteObjectContainer GetItem(object indx)
		{
			if (indx == null)
			{
				throw new ArgumentNullException("indx");
			}
			// Exact runtime type checks accept only a string or a boxed int; any other type, such
			// as a long, falls through to the ArgumentException below.
			if (indx.GetType() == typeof(string))
			{
				// Lookup by Id; an unknown key throws KeyNotFoundException.
				return this.innerCollection[(string)indx];
			}
			if (indx.GetType() == typeof(int))
			{
				// Lookup by position; an index outside 0 to Count-1 throws
				// ArgumentOutOfRangeException.
				return ((Collection<IAdmFavoriteObjectContainer>)this.innerCollection)[(int)indx];
			}
			throw new ArgumentException(ExceptionHelper.FormatMessage(AdsiStrings.ErrorParameterMustBeTwoTypesTemplate, new object[]
			{
				typeof(string).FullName,
				typeof(int).FullName
			}));
		}

		public void Remove(object indx)
		{
			if (indx == null)
			{
				throw new ArgumentNullException("indx");
			}
			if (indx.GetType() == typeof(string))
			{
				// Removing an unknown Id is silently ignored, whereas RemoveAt below throws for an
				// out-of-range index.
				this.innerCollection.Remove((string)indx);
				return;
			}
			if (indx.GetType() == typeof(int))
			{
				this.innerCollection.RemoveAt((int)indx);
				return;
			}
			throw new ArgumentException(ExceptionHelper.FormatMessage(AdsiStrings.ErrorParameterMustBeTwoTypesTemplate, new object[]
			{
				typeof(string).FullName,
				typeof(int).FullName
			}));
		}

		public IEnumerator GetEnumerator()
		{
			return this.innerCollection.GetEnumerator();
		}

		[System.Security.SecurityCritical]
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}
			// Children are flattened to an array so that the deserialization constructor can
			// re-add them one by one, which rebuilds the key index.
			IAdmFavoriteObjectContainer[] array = new IAdmFavoriteObjectContainer[this.innerCollection.Count];
			this.innerCollection.CopyTo(array, 0);
			info.AddValue("ChildContainers", array);
			info.AddValue("ParentContainer", this.parentContainer);
		}
	}
}
