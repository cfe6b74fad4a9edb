using System.Xml.Serialization;
using Daldalio.Lorverio.Adsi;
using Daldalio.Lorverio.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Lorverio.Management.WebUI.Base;
using Daldalio.Lorverio.Utils;

namespace Daldalio.Lorverio.Management.WebUI.HomePage
{
	/// <summary>
	/// A typed settings collection of home-page chart items.
	/// </summary>
	public class AdmWebUIHomePageChartItemsCollection : AdmWebUISettingsGenericCollection<IAdmWebUIHomePageChartItem, AdmWebUIHomePageChartItem>, IAdmWebUIHomePageChartItemsCollection
	{
	}
}
