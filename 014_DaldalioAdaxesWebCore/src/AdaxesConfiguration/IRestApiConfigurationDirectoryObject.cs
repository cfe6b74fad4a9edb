using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration
{
	/// <summary>
	/// The REST API configuration of the service, read like a web interface configuration under
	/// the name "&lt;REST API&gt;".
	/// </summary>
	public interface IRestApiConfigurationDirectoryObject : IAdaxesConfigurationObject, IWebInterfaceConfigurationDtoReader
	{
	}
}
