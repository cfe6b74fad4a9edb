using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration
{
	/// <summary>
	/// The REST API configuration object, read in the DTO shape of a web interface configuration.
	/// </summary>
	public interface IRestApiConfigurationDirectoryObject : IDirectoryObject
	{
	}
}
