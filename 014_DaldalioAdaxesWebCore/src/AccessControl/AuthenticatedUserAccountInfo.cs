/*
 * Describes the signed-in user on top of AccountInfo. It adds a user name, a domain name, whether
 * the account belongs to a managed domain, and whether it is a service administrator. Create
 * builds an instance from AdmUserInfo. The token group SID strings become the group set. A
 * managed-domain account keeps its DN, GUID and implicit UPN, and its domain is taken from the DN.
 * Any other account keeps only its SID, and its domain is parsed from the user name the caller
 * passes in.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	public class AuthenticatedUserAccountInfo : AccountInfo
	{
		private readonly string username;
		private readonly string domainName;
		private readonly bool isFromManagedDomain;
		private readonly bool isServiceAdministrator;

		/// <summary>
		/// This constructor is for managed-domain accounts. It marks the account as managed and
		/// does not check the user name or domain name.
		/// </summary>
		public AuthenticatedUserAccountInfo(Sid objectSid, string objectDN, Guid objectGuid, HashSet<Sid> groups, string username, string domainName, bool isServiceAdministrator) : base(objectSid, objectDN, objectGuid, groups)
		{
			this.username = username;
			this.domainName = domainName;
			this.isServiceAdministrator = isServiceAdministrator;
			this.isFromManagedDomain = true;
		}

		/// <summary>
		/// This constructor is for accounts outside managed domains. It has no DN or GUID, so
		/// GetDirectoryObjectKey falls back to the SID. The user name and domain name must be
		/// non-empty.
		/// </summary>
		public AuthenticatedUserAccountInfo(Sid objectSid, HashSet<Sid> groups, string username, string domainName, bool isServiceAdministrator) : base(objectSid, null, null, groups)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(username, "username");
			ExceptionHelper.ThrowIfNullOrEmpty(domainName, "domainName");
			this.username = username;
			this.domainName = domainName;
			this.isServiceAdministrator = isServiceAdministrator;
			this.isFromManagedDomain = false;
		}

		public string Username
		{
			get
			{
				return this.username;
			}
		}

		public string DomainName
		{
			get
			{
				return this.domainName;
			}
		}

		public bool IsFromManagedDomain
		{
			get
			{
				return this.isFromManagedDomain;
			}
		}

		public bool IsServiceAdministrator
		{
			get
			{
				return this.isServiceAdministrator;
			}
		}

		public static AuthenticatedUserAccountInfo Create(AdmUserInfo userInfo, string username)
		{
			if (userInfo == null)
			{
				throw new ArgumentNullException("userInfo");
			}
			ExceptionHelper.ThrowIfNullOrEmpty(username, "username");
			AuthenticatedUserAccountInfo authenticatedUserAccountInfo;
			List<Sid> groupSids = new List<Sid>();
			string[] tokenGroups = userInfo.GetTokenGroups();
			// If the token groups are null, the group set is empty and no exception is thrown.
			if (tokenGroups != null)
			{
				groupSids.AddRange(Array.ConvertAll(tokenGroups, (string item) => new Sid(item)));
			}
			if (userInfo.IsFromManagedDomain)
			{
				string domainName = Transform.ExtractDomainNameFromDN(new DN(userInfo.DN));
				// On this branch the username argument is only validated. The stored name is the
				// implicit UPN.
				authenticatedUserAccountInfo = new AuthenticatedUserAccountInfo(new Sid(userInfo.Sid), userInfo.DN, new Guid(userInfo.Guid), new HashSet<Sid>(groupSids), userInfo.ImplicitUserPrincipalName, domainName, userInfo.IsServiceAdministrator);
			}
			else
			{
				// The domain comes from the name the caller supplied, because this account has no
				// DN to read it from.
				string domainName = ExtractDomainNameFromUserName(username);
				authenticatedUserAccountInfo = new AuthenticatedUserAccountInfo(new Sid(userInfo.Sid), new HashSet<Sid>(groupSids), username, domainName, userInfo.IsServiceAdministrator);
			}
			return authenticatedUserAccountInfo;
		}

		/// <summary>
		/// For a Kerberos-style name this returns the cracker's normalized domain name; for any
		/// other style it returns its Domain value.
		/// </summary>
		private static string ExtractDomainNameFromUserName(string userName)
		{
			PrincipalCracker principalCracker = new PrincipalCracker(userName);
			PrincipalStyle style = principalCracker.Style;
			if (style == PrincipalStyle.Kerberos)
			{
				return principalCracker.NormalizedDomainName;
			}
			return principalCracker.Domain;
		}
	}
}
