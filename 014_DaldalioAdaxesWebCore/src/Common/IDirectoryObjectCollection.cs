/*
 * A mutable collection of directory objects that can create new members, by default or of a given
 * type. It also fetches a member by index, updates items in bulk and clears a cache.
 */
using Daldalio.Adaxes.Web.Core.ListItems;

namespace Daldalio.Adaxes.Web.Core.Common
{
	public interface IDirectoryObjectCollection : System.Collections.Generic.ICollection<IDirectoryObject>
	{
		IDirectoryObject Create();
		IDirectoryObject Create(string objectType);

		void ClearCache();
		IDirectoryObject GetObject(int index);

		void UpdateItems(IDirectoryObject[] itemsToUpdate);
	}
}
