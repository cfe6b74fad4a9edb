/*
 * Describes one connected management service: its host, id, backend endpoint, schema, managed
 * domains, version, site, configuration set, context and configured state. Callers can check
 * availability or a minimum version, resolve aliases and well-known object paths, and open objects
 * with network credentials or a logon session. It also hands out query and helper objects for
 * configuration, Exchange, password self-service, notices, multifactor authentication, approvals,
 * object requirements, friendly names and value editing.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Daldalio.Adaxes.Directory.EditValues;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;

namespace Daldalio.Adaxes.Web.Core.Common
{
	public interface IAdaxesService
	{
		string DnsHostName { get; }
		Guid Id { get; }
		string BackendServer { get; }
		int BackendPort { get; }
		IAdmServiceSchema Schema { get; }
		System.Collections.Generic.IReadOnlyList<ManagedDomainInfo> ManagedDomains { get; }
		Version Version { get; }
		string SiteName { get; }
		Guid ConfigurationSetId { get; }
		IAdmServiceContext ServiceContext { get; }
		bool Configured { get; }

		/// <summary>
		/// The explicit public modifier on these interface members is allowed since C# 8 and does
		/// not change their accessibility.
		/// </summary>
		public void EnsureAvailable();
		public void EnsureVersion(Version minRequiredVersion);

		IAdmAttributeAlias[] GetAttributeAliases();
		string GetWellKnowObjectPath(string alias);
		/// <summary>
		/// The flag lets a caller accept object info whose GUID is empty.
		/// </summary>
		ConfigContainerInfo GetWellKnowObjectInfo(string alias, bool allowedEmptyGuid);

		/// <summary>
		/// Only the synchronous overloads take useFastBind; the asynchronous ones have no such
		/// flag.
		/// </summary>
		IAdmTop OpenObject(string path, NetworkCredential credential, bool useFastBind);
		Task<IAdmTop> OpenObjectAsync(string path, NetworkCredential credential);
		/// <summary>
		/// Same as the credential overload, but authenticates through an existing logon session.
		/// </summary>
		IAdmTop OpenObject(string path, IAdmLogonSession logonSession, bool useFastBind);
		Task<IAdmTop> OpenObjectAsync(string path, IAdmLogonSession logonSession);

		IAdmConfigurationQueries GetConfigurationQueries();
		IAdmExchangeQueries GetExchangeQueries();
		/// <summary>
		/// Fully qualified because several namespaces in scope hold password self-service types.
		/// </summary>
		Daldalio.Adaxes.Adsi.PasswordSelfService.IAdmSelfPasswordResetManagerFactory3 GetSelfPasswordResetManagerFactory();
		IAdmServiceNoticeBoard GetNoticeBoard();
		Daldalio.Adaxes.Adsi.IAdmMultifactorAuthenticationQueries GetMfaQueries();
		/// <summary>The authenticator apps the service's multifactor settings let users enroll.</summary>
		Daldalio.Adaxes.Web.Core.Directory.AuthApps.AuthApplication[] GetUsedAuthApps();
		Daldalio.Adaxes.AccessControl.Auth.IAuthenticationManager GetAuthenticationManager();
		IApprovalRequestOps2 GetApprovalRequestOps();
		IAdmDirectoryObjectRequirementsFactory GetDirectoryObjectRequirementsFactory();
		IAttributeFriendlyNamesCache GetAttributeFriendlyNamesCache();
		IEditDirectoryValuesSessionProvider GetEditValuesSessionProvider();

		/// <summary>
		/// A boolean query, unlike GetStatus, which returns a richer status value.
		/// </summary>
		bool WebInterfaceSpecified();

		AdaxesServiceStatus GetStatus();
	}
}
