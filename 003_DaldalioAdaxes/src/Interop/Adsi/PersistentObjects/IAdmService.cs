using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.Schema;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Connection to the directory administration service.
	/// </summary>
	[ComVisible(true)]
	[Guid("EB54076B-CC5A-45DE-BA77-ABB6F13585F7")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmService
	{
		#region Public Properties

		IAdmServiceBackend Backend { get; }
		
		string ConfigurationSetId { get; }

		string DnsHostName { get; }
		
		IAdmServiceSchema Schema { get; }
		
		string SiteName { get; }

		ADM_SERVICE_STATUS_ENUM Status { get; }

		string Version { get; }
		
		#endregion

		#region Public Methods

		/// <summary>
		/// Call EnsureAvailable and EnsureVersionsCompatible before other calls. They check the
		/// service and the version match.
		/// </summary>
		void EnsureAvailable();

		void EnsureVersionsCompatible();

		IADsCollection GetManagedDomains();

		/// <summary>
		/// Returns IAdmServiceSessions object that contains
		/// all opened sessions with the Adaxes Service for specified host and user.
		/// Used as SSO parameters. Specify empty strings to skip SSO.
		/// </summary>
		/// <param name="dnsHostnameArg">DNS host name of computer that sessions have been opened from, skip if empty.</param>
		/// <param name="usernameArg">User name and domain to check sessions for, skip if empty.</param>
		/// <param name="passwd">User logon password, not used if dnsHostnameArg or usernameArg are empty.</param>
		/// <returns>IAdmServiceSessions collection</returns>
		IAdmServiceSessions GetSessions(string dnsHostnameArg, string usernameArg, string passwd);

		IAdmServiceNoticeBoard GetNoticeBoard();

		/// <summary>
		/// Returns a bool rather than a task, despite the Async name.
		/// </summary>
		bool IsServiceAvailableAsync();

		/// <summary>
		/// authOptions is passed to the service as is. Credentials passed here apply only to this
		/// object.
		/// </summary>
		object OpenObject(string pathArg, string usernameArg, string passwordArg, int authOptions);

		#endregion
	}
}
