/*
 * Describes a domain registered for management: type, display name, SSL usage, read-only status,
 * logon name and UPN suffixes. Its methods register under a principal and password, unregister,
 * and validate a service account.
 */
using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Directory;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{	   
	[ComVisible(true)]
	[Guid("44AACD52-D4EF-43F2-AEF8-6B768FA9AA2E")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmManagedDomain : IAdmTop
	{
		#region Public Properties

		DirectoryType DomainType { get; set; }

		string DisplayName { get; set; }

		ADM_MANAGEDDOMAINSTATUS_ENUM Status { get; }

		string LogonName {get;}

		ADM_MANAGEDDOMAIN_SSLUSAGE_ENUM SslUsage { get; set; }

		string[] UpnSuffixes {get;}

		string DefaultUpnSuffix {get;}
		
		#endregion

		#region Public Methods

		void Register(string principalArg, string passwordArg);

		void Unregister();

		void ValidateServiceAccount(
			string usernameArg,
			string passwordArg);
		
		#endregion
	}
}
