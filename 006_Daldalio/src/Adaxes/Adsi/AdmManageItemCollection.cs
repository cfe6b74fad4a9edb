using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Collection of <see cref="IAdmTop"/> items which can be managed.
	/// Addition and removal of the items in collection causes direct addition and removal of the items under the referencing object. 
	/// </summary>
	public class AdmManageItemCollection : AdmCollectionBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdmManageItemCollection"/> class.
		/// </summary>
		/// <param name="settings">Collection's configuration settings.</param>
		public AdmManageItemCollection(AdmCollectionSettings settings)
			: base(settings)
		{ }

		#region AdmCollectionBase overrides
		/// <summary>
		/// Removes all objects from the <see cref="AdmManageItemCollection"/>.
		/// </summary>
		public override void Clear()
		{
			// Each cached item is deleted before the cache itself is cleared; CachedItemDNs must
			// still be filled at this point.
			for (int i = 0; i < CachedItemDNs.Count; ++i)
			{
				// A COM failure on one item is swallowed so the remaining items are still deleted
				// and the cache is still cleared.
				try
				{
					IADsDeleteOps deleteOps = (IADsDeleteOps)BindToObject(CachedItemDNs[i]);
					deleteOps.DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
				}
				catch (System.Runtime.InteropServices.COMException)
				{ }
			}
			base.Clear();
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the <see cref = "AdmManageItemCollection"/>.
		/// </summary>
		/// <param name = "obj">The object to remove from the <see cref = "AdmManageItemCollection"/>. If object is not
		/// in the collection currently, NothingToDeleteLDAPException will be thrown.</param>
		public override void Remove(IAdmTop obj)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");

			// The item leaves the collection first; if it then cannot be deleted, the exception
			// below is thrown after that removal.
			base.Remove(obj);

			IADsDeleteOps deleteOps = obj as IADsDeleteOps;
			if (deleteOps == null)
			{
				throw new DirectoryComException(
					ExceptionHelper.FormatMessage(
						Strings.ErrorObjectNotImplementInterfaceTemplate
						, typeof(IADsDeleteOps).FullName)
					, ComHresult.FromWin32(8224));
			}

			// Lazy delete is used, the same flag as in Clear and UpdateItems.
			deleteOps.DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
		}

		/// <summary>
		/// Sets items to the specified collection.
		/// <br/>See details in the IADAmManageItemCollection::UpdateItems.
		/// </summary>
		/// <param name="itemsToUpdate"></param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="itemsToUpdate"/> is a null reference.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// Parent object of collection was not authenticated.
		/// </exception>
		/// <exception cref="DirectoryComException">
		/// <para>The directory is currently unavailable.</para>
		/// <para>The user count is above the limit.</para>
		/// <para>An error occurred when extracting/saving values from/to attribute.</para>
		/// <para>LDAP Error.</para>
		/// </exception>
		public override void UpdateItems(object itemsToUpdate)
		{
			if (itemsToUpdate == null)
				throw new ArgumentNullException("itemsToUpdate");

			Interop.Adsi.IAdmTop[] updateItems = AdsiConvert.ToArray<Interop.Adsi.IAdmTop>(itemsToUpdate);

			// Keys start as false and are set to true when the item is also in the new set; keys
			// left false are deleted below.
			Dictionary<DN, bool> dict = new Dictionary<DN, bool>(CachedItemDNs.Count);

			// add items in cache to dictionary to check if there are objects which
			// should be removed
			for (int oldItemIx = 0; oldItemIx < CachedItemDNs.Count; oldItemIx++)
			{
				// Duplicate DNs in the cache would make Add throw before anything is deleted.
				dict.Add(new DN(CachedItemDNs[oldItemIx]), false);
			}

			object[] paths = new object[updateItems.Length];

			// check new object to be in values of old
			// but don't delete anything because objects may not be authenticated
			for (int newItemIx = 0; newItemIx < updateItems.Length; newItemIx++)
			{
				// The raw value goes into the stored path list, while the DN form is used only for
				// the lookup.
				paths[newItemIx] = updateItems[newItemIx].Get("distinguishedName");
				DN dn = new DN(updateItems[newItemIx].Get("distinguishedName") as string);
				// Only items already in the cache are marked; new items are written to the
				// attribute but are not created here.
				if (dict.ContainsKey(dn)) // object is found in cache
				{
					dict[dn] = true;
				}
			}

			// remove values of old to which hasn't been updated
			foreach (KeyValuePair<DN, bool> kvp in dict)
			{
				// Example: cache {A, B}, new set {B, C}; only A is deleted and the attribute
				// becomes {B, C}.
				if (!kvp.Value)
				{
					IADsDeleteOps deleteOps = (IADsDeleteOps)BindToObject(kvp.Key.ToString());
					deleteOps.DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
				}
			}

			// The attribute is written only after deletions; a failed delete throws before the
			// parent is changed.
			Settings.ParentObject.Put(Settings.ItemPropertyName, paths);
			Settings.ParentObject.SetInfo();

			// Clear cache in the End
			ClearCache();
		}
		#endregion AdmCollectionBase overrides

		#region AdmCollectionBase overridables
		/// <summary>
		/// See <see cref="IADAmManageItemCollection::CreateCore"/>.
		/// </summary>
		protected override IAdmTop CreateCore()
		{
			// Creating without an explicit class requires the settings to name a default class.
			if (string.IsNullOrEmpty(Settings.DefaultItemObjectClass))
			{
				throw new InvalidOperationException(Strings.ErrorAdmContainerCantCreateObjectClassNotSpecified);
			}

			return CreateEx(Settings.DefaultItemObjectClass);
		}

		/// <summary>
		/// See <see cref="IADAmManageItemCollection::CreateExCore"/>.
		/// </summary>
		/// <param name="objectClassArg"></param>
		/// ///
		/// <exception cref="NullReferenceException">
		/// Bound object is not authenticated.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="objectClassArg"/> is a null pointer.
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <paramref name="objectClassArg"/> is an empty string.<br/>
		/// <paramref name="objectClassArg"/> doesn't specify a valid objectClass for object.
		/// </exception>
		/// <exception cref="DirectoryComException">
		/// <para>Client credential was not specified.</para>
		/// <para>The log-on data is invalid.</para>
		/// <para>An error occurred when extracting/saving values from/to attribute.</para>
		/// <para>Access is denied.</para>
		/// <para>LDAP error.</para>
		/// <para>Directory error.</para>
		/// <para>Out of memory. Exit some programs and then try again.</para>
		/// </exception>
		protected override IAdmTop CreateExCore(string objectClassArg)
		{
			// validates onput parameters
			ExceptionHelper.ThrowIfNullOrEmpty(objectClassArg, "objectClassArg");

			// Items are created beneath the parent object, so the parent must support
			// IADsContainer.
			Interop.Adsi.IADsContainer container = Settings.ParentObject as Interop.Adsi.IADsContainer;
			if (container == null)
			{
				string objectName;

				// LDAP paths get the dedicated name formatter, and other path types are quoted as
				// plain strings.
				if (Settings.ParentObject.ObjectInfo.Path.PathType == AdsPathType.DN)
				{
					objectName = ObjectNameHelper.GetObjectNameForErrorMessage(Settings.ParentObject.ObjectInfo.Path);
				}
				else
				{
					objectName = Daldalio.Adaxes.Utils.FormattedMessageUtils.EncloseObjectName(Settings.ParentObject.ObjectInfo.Path.ToString(), false);
				}

				throw new DirectoryComException(
					ExceptionHelper.FormatMessage(
						AdsiStrings.ErrorObjectNotContainerTemplate
						, objectName)
					, ComHresult.FromWin32(8224));
			}

			// binds to object, where items of the collection reside.
			return (Interop.Adsi.IAdmTop)container.Create(objectClassArg, AdsiHelper.GenerateRdn(objectClassArg));
		}
		#endregion AdmCollectionBase overridables
	}
}
