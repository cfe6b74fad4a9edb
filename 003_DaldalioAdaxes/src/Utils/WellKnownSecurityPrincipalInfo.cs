using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Principal;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Resources;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Provides information about a WellKnownSecurityPrincipal, which
	/// is an object that represents a well-known universal or domain-relative
	/// security principal.
	/// </summary>
	public class WellKnownSecurityPrincipalInfo
	{
		/// <summary>
		/// Identifies a well-known group whose members can perform
		/// administrative tasks on the local domain.
		/// </summary>
		public const int RidDomainGroupAdmins = 512;

		/// <summary>
		/// Identifies a well-known group whose members can perform common
		/// tasks within the local domain.
		/// </summary>
		public const int RidDomainGroupUsers = 513;

		/// <summary>
		/// Identifies a well-known group that represents a generic guests
		/// group of the local domain.
		/// </summary>
		/// <remarks>
		/// Group members do not have specific privileges.
		/// </remarks>
		public const int RidDomainGroupGuests = 514;

		/// <summary>
		/// Identifies a well-known group containing all computers in the local
		/// domain.
		/// </summary>
		public const int RidDomainGroupComputers = 515;

		/// <summary>
		/// Identifies a well-known group containing all domain controllers in
		/// the local domain.
		/// </summary>
		public const int RidDomainGroupControllers = 516;

		/// <summary>
		/// Identifies a well-known group that represents the certificate
		/// publishers of the local domain.
		/// </summary>
		public const int RidDomainGroupCertAdmins = 517;

		/// <summary>
		/// Identifies a well-known group that represents the schema
		/// administrators of the local domain.
		/// </summary>
		public const int RidDomainGroupSchemaAdmins = 518;

		/// <summary>
		/// Identifies a well-known group that represents the enterprise
		/// administrators of the local domain.
		/// </summary>
		public const int RidDomainGroupEnterpriseAdmins = 519;

		/// <summary>
		/// Identifies a well-known group that represents the policy
		/// administrators of the local domain.
		/// </summary>
		public const int RidDomainGroupPolicyAdmins = 520;

		/// <summary>
		/// Identifies a well-known local group used for managing the local
		/// domain.
		/// </summary>
		public const int RidDomainAliasAdmins = 544;

		/// <summary>
		/// Identifies a well-known local group representing generic users.
		/// </summary>
		public const int RidDomainAliasUsers = 545;

		/// <summary>
		/// Identifies a well-known local group representing guests.
		/// </summary>
		public const int RidDomainAliasGuests = 546;

		/// <summary>
		/// Identifies a well-known local group used for controlling power
		/// inside the local domain.
		/// </summary>
		public const int RidDomainAliasPowerUsers = 547;

		/// <summary>
		/// Identifies a well-known local group used for managing user accounts
		/// in the domain.
		/// </summary>
		public const int RidDomainAliasAccountOps = 548;

		/// <summary>
		/// Identifies a well-known local group that represents the system
		/// operators of the local domain.
		/// </summary>
		public const int RidDomainAliasSystemOps = 549;

		/// <summary>
		/// Identifies a well-known local group that represents the print
		/// operators of the local domain.
		/// </summary>
		public const int RidDomainAliasPrintOps = 550;

		/// <summary>
		/// Identifies a well-known local group that provides backup privilege
		/// on the local domain.
		/// </summary>
		public const int RidDomainAliasBackupOps = 551;

		/// <summary>
		/// Identifies a well-known local group acting as a downlevel (NT 4.0)
		/// replication accounts.
		/// </summary>
		public const int RidDomainAliasReplicator = 552;

		/// <summary>
		/// Identifies a well-known local group controlling access to the
		/// Routing and Remote Access service.
		/// </summary>
		public const int RidDomainAliasRasServers = 553;

		/// <summary>
		/// Identifies a well-known local group providing downlevel (NT 4.0)
		/// backwards compatibility for the Everyone group.
		/// </summary>
		/// <remarks>
		/// Do not assign capabilities to or grant capabilities to this group;
		/// use it only for cross-domain access (Windows 2000).
		/// </remarks>
		public const int RidDomainAliasPrew2KCompaccess = 554;

		/// <summary>
		/// Identifies a well-known local group granting remote logon rights to
		/// users of the Remote Desktop service.
		/// </summary>
		public const int RidDomainAliasRemoteDesktopUsers = 555;

		/// <summary>
		/// Identifies a well-known local group granting permissions to manage
		/// Routing and Remote Access.
		/// </summary>
		public const int RidDomainAliasNetworkConfigurationOps = 556;

		/// <summary>
		/// Identifies a well-known local group granting permissions to create
		/// incoming forest trust relationships.
		/// </summary>
		public const int RidDomainAliasIncomingForestTrustBuilders = 557;

		/// <summary>
		/// Identifies a well-known local group representing users with rights
		/// to access remote resource monitoring.
		/// </summary>
		public const int RidDomainAliasMonitoringUsers = 558;

		/// <summary>
		/// Identifies a well-known local group representing users with rights
		/// to log.
		/// </summary>
		public const int RidDomainAliasLoggingUsers = 559;

		/// <summary>
		/// Identifies a well-known local group representing users with
		/// authorization rights.
		/// </summary>
		public const int RidDomainAliasAuthorizationAccess = 560;

		/// <summary>
		/// Identifies a well-known local group representing servers of
		/// Terminal Server License.
		/// </summary>
		public const int RidDomainAliasTsLicenseServers = 561;

		/// <summary>
		/// Identifies a well-known local group representing users who are
		/// members of Distributed Component Object Model (DCOM).
		/// </summary>
		public const int RidDomainAliasDcomUsers = 562;

		/// <summary>
		/// Only resource keys are stored, so DisplayName and Description follow the culture current
		/// at each call.
		/// </summary>
		private readonly Sid sid;
		private readonly string displayNameResourceKey;
		private readonly string descriptionResourceKey;

		/// <summary>
		/// Built once per process when the type initializes; every lookup below reads this one
		/// shared table, which is never changed afterwards.
		/// </summary>
		private static readonly Dictionary<Sid, WellKnownSecurityPrincipalInfo> allWkPrincipals = BuildAllWkPrincipals();

		private WellKnownSecurityPrincipalInfo(
			Sid sid, string displayNameResourceKey, string descriptionResourceKey)
		{
			this.sid = sid;
			this.displayNameResourceKey = displayNameResourceKey;
			this.descriptionResourceKey = descriptionResourceKey;
		}

		/// <summary>
		/// Gets the SID of this well-known security principal.
		/// </summary>
		public Sid Sid
		{
			get { return sid; }
		}

		/// <summary>
		/// Gets the display name of this well-known security principal.
		/// </summary>
		public string DisplayName
		{
			get
			{
				// Uses the caller's current culture, so the same principal can return different
				// names on different threads.
				return Strings.ResourceManager.GetString(displayNameResourceKey, CultureInfo.CurrentCulture);
			}
		}

		/// <summary>
		/// Gets the description of this well-known security principal, if one
		/// was specified, otherwise returns <see langword="null"/>.
		/// </summary>
		public string Description
		{
			get
			{
				// Principals registered without a description key, such as Proxy, report null here
				// rather than an empty string.
				if (String.IsNullOrEmpty(descriptionResourceKey))
					return null;

				return Strings.ResourceManager.GetString(
					descriptionResourceKey, CultureInfo.CurrentCulture);
			}
		}

		/// <summary>
		/// Returns information about all well-known security principals in the
		/// operating system.
		/// </summary>
		public static WellKnownSecurityPrincipalInfo[] GetAllWellKnownPrincipals()
		{
			// Returns a fresh array each call, so callers may change it without affecting the
			// shared table; order follows the dictionary and is not guaranteed sorted.
			WellKnownSecurityPrincipalInfo[] res = new WellKnownSecurityPrincipalInfo[allWkPrincipals.Count];
			allWkPrincipals.Values.CopyTo(res, 0);
			return res;
		}

		/// <summary>
		/// Determines whether the specified SID represents a well known
		/// security principal.
		/// </summary>
		/// <param name="sid">The SID of the security principal to check.</param>
		/// <returns>True if the specified SID represents a well-known security
		/// principal; false otherwise.</returns>
		public static bool IsWellKnown(Sid sid)
		{
			// Null is rejected here because a null dictionary key would throw anyway; rejecting it
			// early names the argument.
			if (sid == null)
				throw new ArgumentNullException("sid");

			return allWkPrincipals.ContainsKey(sid);
		}

		/// <summary>
		/// Gets the WellKnownSecurityPrincipalInfo object for the specified
		/// SID of a well-known security principal.
		/// </summary>
		/// <param name="sid">The SID of the security principal whose
		/// WellKnownSecurityPrincipalInfo to return.</param>
		/// <returns>The WellKnownSecurityPrincipalInfo object for the
		/// specified SID.</returns>
		public static WellKnownSecurityPrincipalInfo GetInfo(Sid sid)
		{
			// No null or membership check: a SID not in the table throws KeyNotFoundException, so
			// call IsWellKnown first.
			return allWkPrincipals[sid];
		}

		private static Dictionary<Sid, WellKnownSecurityPrincipalInfo> BuildAllWkPrincipals()
		{
			// Each SID may appear only once; Add throws on a duplicate, and the exception would
			// surface from the type initializer and make the whole class unusable.
			Dictionary<Sid, WellKnownSecurityPrincipalInfo> dic
				= new Dictionary<Sid, WellKnownSecurityPrincipalInfo>();

			// IDENTITIES
			AddIdentity(dic, WellKnownSidType.AnonymousSid,
				"WkPrincipalAnonymousLogonName", "WkPrincipalAnonymousLogonDescription");

			AddIdentity(dic, WellKnownSidType.AuthenticatedUserSid,
				"WkPrincipalAuthenticatedUsersName", "WkPrincipalAuthenticatedUsersDescription");

			AddIdentity(dic, WellKnownSidType.BatchSid,
				"WkPrincipalBatchName", "WkPrincipalBatchDescription");

			AddIdentity(dic, WellKnownSidType.CreatorGroupSid,
				"WkPrincipalCreatorGroupName", "WkPrincipalCreatorGroupDescription");

			AddIdentity(dic, WellKnownSidType.CreatorOwnerSid,
				"WkPrincipalCreatorOwnerName", "WkPrincipalCreatorOwnerDescription");

			AddIdentity(dic, WellKnownSidType.DialupSid,
				"WkPrincipalDialupName", "WkPrincipalDialupDescription");

			// Principals with no WellKnownSidType member are built from their SID string directly.
			AddIdentity(dic, new Sid("S-1-5-64-21"),
				"WkPrincipalDigestAuthName", "WkPrincipalDigestAuthDescription");

			AddIdentity(dic, WellKnownSidType.EnterpriseControllersSid,
				"WkPrincipalEnterpriseDCsName", "WkPrincipalEnterpriseDCsDescription");

			AddIdentity(dic, WellKnownSidType.WorldSid,
				"WkPrincipalEveryoneName", "WkPrincipalEveryoneDescription");

			AddIdentity(dic, WellKnownSidType.InteractiveSid,
				"WkPrincipalInteractiveName", "WkPrincipalInteractiveDescription");

			AddIdentity(dic, new Sid("S-1-5-17"),
				"WkPrincipalIUSRName", "WkPrincipalIUSRDescription");

			AddIdentity(dic, WellKnownSidType.LocalServiceSid,
				"WkPrincipalLocalServiceName", "WkPrincipalLocalServiceDescription");

			AddIdentity(dic, WellKnownSidType.NetworkSid,
				"WkPrincipalNetworkName", "WkPrincipalNetworkDescription");

			AddIdentity(dic, WellKnownSidType.NetworkServiceSid,
				"WkPrincipalNetworkServiceName", "WkPrincipalNetworkServiceDescription");

			AddIdentity(dic, new Sid("S-1-5-64-10"),
				"WkPrincipalNtlmAuthName", "WkPrincipalNtlmAuthDescription");

			AddIdentity(dic, new Sid("S-1-5-1000"),
				"WkPrincipalOtherOrganizationName", "WkPrincipalOtherOrganizationDescription");

			AddIdentity(dic, new Sid("S-1-3-4"),
				"WkPrincipalOwnerRightsName", "WkPrincipalOwnerRightsDescription");

			// No description key is given, so Description returns null for this entry.
			AddIdentity(dic, WellKnownSidType.ProxySid,
				"WkPrincipalProxyName", null);

			AddIdentity(dic, WellKnownSidType.RemoteLogonIdSid,
				"WkPrincipalRemoteLogonName", "WkPrincipalRemoteLogonDescription");

			AddIdentity(dic, WellKnownSidType.RestrictedCodeSid,
				"WkPrincipalRestrictedCodeName", "WkPrincipalRestrictedCodeDescription");

			AddIdentity(dic, new Sid("S-1-5-64-14"),
				"WkPrincipalSChannelAuthName", "WkPrincipalSChannelAuthDescription");

			AddIdentity(dic, WellKnownSidType.SelfSid,
				"WkPrincipalSelfName", "WkPrincipalSelfDescription");

			AddIdentity(dic, WellKnownSidType.ServiceSid,
				"WkPrincipalServiceName", "WkPrincipalServiceDescription");

			AddIdentity(dic, WellKnownSidType.LocalSystemSid,
				"WkPrincipalSystemName", "WkPrincipalSystemDescription");

			AddIdentity(dic, WellKnownSidType.TerminalServerSid,
				"WkPrincipalTerminalServerName", "WkPrincipalTerminalServerDescription");

			AddIdentity(dic, new Sid("S-1-5-15"),
				"WkPrincipalThisOrganizationName", "WkPrincipalThisOrganizationDescription");

			return dic;
		}

		private static void AddIdentity(
			IDictionary<Sid, WellKnownSecurityPrincipalInfo> allWellKnownPrincipals,
			WellKnownSidType wellKnownSidType, string displayNameResourceKey,
			string descriptionResourceKey)
		{
			// The null domain SID works only for universal well-known types; a domain-relative
			// type would need a domain SID here.
			Sid sid = new Sid(wellKnownSidType, null);
			WellKnownSecurityPrincipalInfo info
				= new WellKnownSecurityPrincipalInfo(sid, displayNameResourceKey, descriptionResourceKey);

			allWellKnownPrincipals.Add(sid, info);
		}

		private static void AddIdentity(
			IDictionary<Sid, WellKnownSecurityPrincipalInfo> allWellKnownPrincipals,
			Sid sid, string displayNameResourceKey, string descriptionResourceKey)
		{
			WellKnownSecurityPrincipalInfo info
				= new WellKnownSecurityPrincipalInfo(sid, displayNameResourceKey, descriptionResourceKey);

			allWellKnownPrincipals.Add(sid, info);
		}
	}
}
