using System;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Collection of <see cref="IAdmTop"/> items which cannot be managed
	/// (<see cref="AdmCollectionSettings.CanManageItems"/> is false): the items are objects that
	/// the referencing object only names in its item attribute. They are neither created nor deleted
	/// through the collection, nor added or removed one by one; UpdateItems replaces the whole list.
	/// </summary>
	public class AdmUnmanagedItemCollection : AdmCollectionBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdmUnmanagedItemCollection"/> class.
		/// </summary>
		/// <param name="settings">Collection's configuration settings.</param>
		public AdmUnmanagedItemCollection(AdmCollectionSettings settings)
			: base(settings)
		{ }

		/// <summary>
		/// Items cannot be added to an unmanaged collection.
		/// </summary>
		public override void Add(IAdmTop obj)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Items cannot be removed from an unmanaged collection.
		/// </summary>
		public override void Remove(IAdmTop obj)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Writes the DNs of the given items to the item attribute of the referencing object; no
		/// object is created or deleted.
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="itemsToUpdate"/> is a null reference.</exception>
		public override void UpdateItems(object itemsToUpdate)
		{
			if (itemsToUpdate == null)
				throw new ArgumentNullException("itemsToUpdate");

			IAdmTop[] updateItems = AdsiConvert.ToArray<IAdmTop>(itemsToUpdate);
			object[] paths = new object[updateItems.Length];
			for (int i = 0; i < updateItems.Length; i++)
			{
				paths[i] = updateItems[i].Get("distinguishedName");
			}

			Settings.ParentObject.Put(Settings.ItemPropertyName, paths);
			Settings.ParentObject.SetInfo();
			ClearCache();
		}

		/// <summary>
		/// Items cannot be created through an unmanaged collection.
		/// </summary>
		protected override IAdmTop CreateCore()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Items cannot be created through an unmanaged collection.
		/// </summary>
		protected override IAdmTop CreateExCore(string objectClassArg)
		{
			throw new NotSupportedException();
		}
	}
}
