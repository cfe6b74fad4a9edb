using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration
{
	/// <summary>
	/// The REST API client application of the service; its configuration is read as a web
	/// interface configuration snapshot.
	/// </summary>
	public interface IRestApiClientApplication : IDirectoryObject, IConfigurationSnapshotReader
	{
	}
}
