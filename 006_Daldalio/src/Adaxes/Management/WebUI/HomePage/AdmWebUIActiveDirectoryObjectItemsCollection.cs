using Daldalio.Adaxes.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI.HomePage
{
	/// <summary>
	/// Represents a collection of active directory items on the home page.
	/// </summary>
	public class AdmWebUIActiveDirectoryObjectItemsCollection : AdmWebUISettingsGenericCollection<IAdmWebUIActiveDirectoryObjectItem, AdmWebUIActiveDirectoryObjectItem>, IAdmWebUIActiveDirectoryObjectItemsCollection
	{
	}
}
