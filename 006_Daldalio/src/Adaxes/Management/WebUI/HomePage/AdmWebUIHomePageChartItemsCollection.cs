/*
 * Typed collection of home page chart items; all of its behaviour comes from the generic settings
 * collection.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Adaxes.Management.WebUI.Base;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebUI.HomePage
{
	public class AdmWebUIHomePageChartItemsCollection : AdmWebUISettingsGenericCollection<IAdmWebUIHomePageChartItem, AdmWebUIHomePageChartItem>, IAdmWebUIHomePageChartItemsCollection
	{
	}
}
