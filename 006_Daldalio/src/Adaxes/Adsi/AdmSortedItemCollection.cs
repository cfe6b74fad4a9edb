using System.Collections.Generic;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Collection of <see cref="Interop.Adsi.IAdmTop"/> items which can be managed, for items that
	/// are stored sorted by their Distinguished Name (<see cref="AdmCollectionSettings.Sorted"/>):
	/// the item list, and so Count and the indexes of GetObject, follows the DN order.
	/// </summary>
	public class AdmSortedItemCollection : AdmManageItemCollection
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AdmSortedItemCollection"/> class.
		/// </summary>
		/// <param name="settings">Collection's configuration settings.</param>
		public AdmSortedItemCollection(AdmCollectionSettings settings)
			: base(settings)
		{ }

		/// <summary>
		/// The item DNs in DN order.
		/// </summary>
		protected override IList<string> FetchMemberDNs()
		{
			var itemDNs = new List<string>(base.FetchMemberDNs());
			itemDNs.Sort((x, y) => new DN(x).CompareTo(new DN(y)));
			return itemDNs;
		}
	}
}
