/*
 * Directory object that exposes the REST API client application it holds.
 */
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration
{
	public interface IClientAppContainer : IDirectoryObject
	{
		#region Properties

		IRestApiClientApplication RestApi { get; }

		#endregion Properties
	}
}
