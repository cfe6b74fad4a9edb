using System.Collections.Generic;
using System.Net;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	/// <summary>
	/// Locates management services for the cmdlets and the provider through the service namespace,
	/// with the caller's credential.
	/// </summary>
	internal sealed class AdmServiceFinder
	{
		public static readonly AdmServiceFinder Instance = new AdmServiceFinder();

		private AdmServiceFinder()
		{
		}

		/// <summary>
		/// Returns the service on the given host.
		/// </summary>
		public IAdmService FindService(string serviceHost, NetworkCredential credential)
		{
			return CreateNamespace(credential).GetService(serviceHost, UserName(credential), credential?.Password);
		}

		/// <summary>
		/// Returns the services that manage the given domain.
		/// </summary>
		public IList<IAdmService> FindServices(string domainName, NetworkCredential credential)
		{
			IAdmServices services = CreateNamespace(credential).GetServicesForDomain(
				domainName, UserName(credential), credential?.Password);
			var result = new List<IAdmService>(services.Count);
			foreach (IAdmService service in services)
				result.Add(service);
			return result;
		}

		private static string UserName(NetworkCredential credential)
		{
			return credential == null ? null : NetworkCredentialHelper.ExtractUserName(credential);
		}

		private static AdmNamespace CreateNamespace(NetworkCredential credential)
		{
			return new AdmNamespace(credential);
		}
	}
}
