using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration
{
	/// <summary>
	/// The service's container of client application settings.
	/// </summary>
	public interface IClientAppDirectoryContainer : IDirectoryObject
	{
		IRestApiConfigurationDirectoryObject RestApi { get; }
	}
}
