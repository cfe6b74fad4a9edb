/*
 * Typed collection of directory properties section items; all of its behavior comes from the
 * generic settings collection, and it exposes the item collection interface.
 */
namespace Daldalio.Adaxes.Management.WebUI.Sections {

	using Interop.Adsi.Management.WebUI.Sections;

	using Daldalio.Adaxes.Management.WebUI.Base;

	public class AdmWebUIDirectoryPropertiesSectionItemCollection :
		AdmWebUISettingsGenericCollection<IAdmWebUIDirectoryPropertiesSectionItem,
			AdmWebUIDirectoryPropertiesSectionItem>, IAdmWebUIDirectoryPropertiesSectionItemCollection {
	}
}
