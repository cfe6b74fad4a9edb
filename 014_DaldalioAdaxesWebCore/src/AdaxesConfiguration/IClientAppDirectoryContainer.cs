using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration
{
	/// <summary>
	/// The client application container, giving access to the REST API configuration.
	/// </summary>
	public interface IClientAppDirectoryContainer : IDirectoryObject
	{
		IRestApiConfigurationDirectoryObject RestApi { get; }
	}
}
