using System;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Core.Common
{
	/// <summary>
	/// Finds backend services by server name or by configuration set GUID.
	/// </summary>
	public interface IAdaxesServiceLookup
	{
		/// <summary>
		/// Gets list of available services (not available services are filtered out). Empty list is returned if no services are available. 
		/// </summary>
		/// <param name="server">Server name or configuration set GUID</param>
		/// <exception cref="ArgumentNullException"><paramref name="server"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="server"/> represents unknown server or correct in other way</exception>
		IAdaxesServiceCollection GetRegisteredServices(string server);

		/// <summary>
		/// Gets first available service for the specified server or configuration set GUID.
		/// </summary>
		IAdaxesService GetService(string serverName);
	}
}
