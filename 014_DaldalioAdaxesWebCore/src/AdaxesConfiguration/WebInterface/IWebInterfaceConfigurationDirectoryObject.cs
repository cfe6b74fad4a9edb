/*
 * A web interface configuration object that can be written. It adds SetConfiguration, which takes
 * a full configuration DTO and returns an operation result asynchronously, to the read-only base.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface
{
	public interface IWebInterfaceConfigurationDirectoryObject : IWebInterfaceConfigurationDirectoryObjectBase
	{
		Task<OperationResult> SetConfiguration(WebInterfaceConfigurationDto config);
	}
}
