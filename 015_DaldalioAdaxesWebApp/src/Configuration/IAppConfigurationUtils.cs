/*
 * Extends IConfigurationUtils with grid column lookup and the browsable object type names.
 */
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.App.Configuration
{
	public interface IAppConfigurationUtils : IConfigurationUtils
	{
		ColumnsDto GetColumns(GridViewComponent component);

		string[] GetBrowsingObjectTypes();
	}
}
