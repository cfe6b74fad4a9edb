/*
 * View contract for a directory browsing submenu: it exposes the current object context and binds
 * an array of objects for the object path.
 */
using System.Web.UI;
using Daldalio.Adaxes.Web.Directory;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	public interface IBrowseDirectorySubmenu : IViewBase
	{
		DirectoryObjectContext CurrentObjectContext { get; }

		void BindObjectPathObjects(DirectoryObjectInfo[] value);
	}
}
