/*
 * Describes the signed-in user on top of the base account data, adding the user name, domain and
 * service-administrator flag. Create builds an instance from an AdmUserInfo and the logon user
 * name, and picks one of two constructors. Accounts from a managed domain carry a DN and GUID.
 * Other accounts carry only the SID, so the base key lookup falls back to a SID key for them.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
	public class AuthenticatedUserAccountInfo : AccountInfo
	{
		private string username;
		private string domainName;
		private bool isFromManagedDomain;
		private bool isServiceAdministrator;

		public AuthenticatedUserAccountInfo(Sid objectSid, string objectDN, Guid objectGuid,
			IList<Sid> groups, string username, string domainName, bool isServiceAdministrator)
			: base(objectSid, objectDN, objectGuid, groups)
		{			
			this.username = username;
			this.domainName = domainName;
			this.isServiceAdministrator = isServiceAdministrator;

			// Only the choice of constructor sets this flag; nothing else changes it.
			isFromManagedDomain = true;
		}
		
		public AuthenticatedUserAccountInfo(Sid objectSid, IList<Sid> groups, string username, 
			string domainName, bool isServiceAdministrator)
			: base(objectSid, null, null, groups)
		{
			// Unlike the managed-domain constructor, this one rejects a null or empty user name or
			// domain.
			ExceptionHelper.ThrowIfNullOrEmpty(username, "username");
			ExceptionHelper.ThrowIfNullOrEmpty(domainName, "domainName");

			this.username = username;
			this.domainName = domainName;
			this.isServiceAdministrator = isServiceAdministrator;

			isFromManagedDomain = false;
		}

		public string Username
		{
			get
			{
				return username;
			}
		}

		public string DomainName
		{
			get
			{
				return domainName;
			}
		}

		public bool IsFromManagedDomain
		{
			get
			{
				return isFromManagedDomain;
			}
		}

		public bool IsServiceAdministrator
		{
			get
			{
				return isServiceAdministrator;
			}
		}

		/// <param name="username">Specify user name of user that was used for authentication.</param>
		public static AuthenticatedUserAccountInfo Create(AdmUserInfo userInfo, string username)
		{
			if (userInfo == null)
			{
				throw new ArgumentNullException("userInfo");
			}

			ExceptionHelper.ThrowIfNullOrEmpty(username, "username");

			AuthenticatedUserAccountInfo accountInfo;
			var groups = new List<Sid>();
			string[] sidStrings = userInfo.GetTokenGroups();
			// A null token-group array gives an account with no groups rather than an error.
			if (sidStrings != null)
			{
				groups.AddRange(Array.ConvertAll(sidStrings, item => new Sid(item)));
			}

			if (userInfo.IsFromManagedDomain)
			{
				// For managed accounts the stored user name is the implicit UPN, not the name used
				// at logon; the username argument is only checked for emptiness.
				string domain = ExtractDomainNameFromUserName(userInfo.ImplicitUserPrincipalName);
				accountInfo = new AuthenticatedUserAccountInfo(new Sid(userInfo.Sid), userInfo.DN, new Guid(userInfo.Guid),
					groups, userInfo.ImplicitUserPrincipalName, domain, userInfo.IsServiceAdministrator);
			}
			else
			{
				string domain = ExtractDomainNameFromUserName(username);
				accountInfo = new AuthenticatedUserAccountInfo(new Sid(userInfo.Sid), groups, username, domain, userInfo.IsServiceAdministrator);
			}

			return accountInfo;
		}

		private static string ExtractDomainNameFromUserName(string userName)
		{
			PrincipalCracker cracker = new PrincipalCracker(userName);
			// UPN-style names take the normalized domain part; every other style takes the
			// cracker's Domain value.
			if (cracker.Style == PrincipalStyle.Upn)
			{
				return cracker.NormalizedDomainName;
			}
			return cracker.Domain;
		}
	}
}
