using System;
using System.ComponentModel;

using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Contains FQ username parts and related information.
	/// </summary>
	public class UsernameInfo
	{
		/// <summary>
		/// NT AUTHORITY\SYSTEM account name - predominantly used on DC.
		/// </summary>
		public const string NTAuthority = "NT AUTHORITY";
		
		/// <summary>
		/// IIS AppPool\* account name - IIS worker process account.
		/// </summary>
		public const string IISAppPool = "IIS AppPool";
		
		private readonly string username;
		private readonly string ntUsernamePrefix;
		private readonly string userPrincipalNameSuffix;

		private bool? isLocalComputerAccount;

		private string domainName;
		private bool domainNameInitialized;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="username">Username of the form DOMAIN\username, or
		/// username@domain_name_suffix.  If this argument is not specified,
		/// the current user name will be used.</param>
		public UsernameInfo(string username)
		{
			if (String.IsNullOrEmpty(username))
			{
				// Use current user name
				this.username = SafeNativeMethods.GetUserName(ExtendedNameFormat.SamCompatible);
			}
			else
			{
				this.username = username;
			}

			// Empty input falls back to the current account, so parsing always runs on a non-empty
			// name. After this the stored name holds only the account part, never the domain.
			PrincipalCracker pc = new PrincipalCracker(this.username);
			this.username = pc.Username;
			
			// Exactly one of the prefix and the suffix is set, which ToString and the domain
			// lookups rely on to tell the two formats apart.
			if (pc.Style == PrincipalStyle.Ntlm)
			{
				this.ntUsernamePrefix = pc.Domain;
			}
			else
			{
				this.userPrincipalNameSuffix = pc.Domain;
			}
		}

		/// <summary>
		/// Converts username into string, for example:
		/// 'DOMAIN\john.doe' or 'john.doe@corp.example'.
		/// </summary>
		/// <returns>The string representation of the username object.</returns>
		public override string ToString()
		{
			return (null != ntUsernamePrefix)
				? ntUsernamePrefix + '\\' + username
				: username + '@' + userPrincipalNameSuffix;
		}

		/// <summary>
		/// Gets username part of this parsed username.
		/// </summary>
		public string Username
		{
			get { return username; }
		}

		/// <summary>
		/// Gets NT username prefix part of this parsed username, if the
		/// username was specified in NT format, otherwise it returns null.
		/// </summary>
		public string NtUsernamePrefix
		{
			get { return ntUsernamePrefix; }
		}

		/// <summary>
		/// Gets userPrincipalName suffix part of this parsed username, if the
		/// username was specified in userPrincipalName format, otherwise it
		/// returns null.
		/// </summary>
		public string UserPrincipalNameSuffix
		{
			get { return userPrincipalNameSuffix; }
		}

		/// <summary>
		/// Gets a value indicating whether this username refers to a local
		/// computer account (e.g. because it contains the name of the local
		/// computer in place of domain name.)
		/// </summary>
		public bool IsLocalComputerAccount
		{
			get
			{
				// The result is computed once per instance and cached, so the computer name is
				// read only on first access.
				if (!isLocalComputerAccount.HasValue)
					isLocalComputerAccount = DetermineIsLocalComputerAccount();

				return isLocalComputerAccount.Value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this is an NT AUTHORITY username,
		/// for example 'NT AUTHORITY\SYSTEM'.
		/// </summary>
		public bool IsNtAuthorityAccount
		{
			get { return StringComparer.OrdinalIgnoreCase.Equals(NTAuthority, ntUsernamePrefix); }
		}

		/// <summary>
		/// Gets a value indicating whether this is an IIS AppPool\ username,
		/// for example 'IIS AppPool\DefaultAppPool'.
		/// </summary>
		public bool IsIISAppPoolAccount
		{
			get { return StringComparer.OrdinalIgnoreCase.Equals(IISAppPool, ntUsernamePrefix); }
		}

		/// <summary>
		/// Gets the name of the network domain that this username refers to.
		/// </summary>
		/// <returns>The name of the network domain that this username refers
		/// to.</returns>
		public string DomainName
		{
			get
			{
				// A separate flag is needed because a null domain name is a valid cached result
				// when resolution fails, so null cannot mean "not yet computed".
				if (!domainNameInitialized)
				{
					domainName = DetermineDomainName();
					domainNameInitialized = true;
				}

				return domainName;
			}
		}

		/// <summary>
		/// Returns a new instance of the class that contains information about
		/// the currently logged in user.
		/// </summary>
		/// <returns>Information about the currently logged in user.</returns>
		public static UsernameInfo GetCurrentUserInfo()
		{
			return new UsernameInfo(null);
		}

		private string DetermineDomainName()
		{
			// Local, NT AUTHORITY and IIS AppPool prefixes name no real domain, so these accounts
			// map to the domain of this computer instead of a domain controller lookup.
			if (IsLocalComputerAccount || IsNtAuthorityAccount || IsIISAppPoolAccount)
			{
				// Return the name of the computer's domain.
				return SafeNativeMethods.GetComputerDomainName(null);
			}
			else if (ntUsernamePrefix != null)
			{
				return ResolveDomainName(ntUsernamePrefix);
			}
			else
			{
				return ResolveDomainName(userPrincipalNameSuffix);
			}
		}

		private bool DetermineIsLocalComputerAccount()
		{
			// Names in userPrincipalName form are never treated as local, even if their suffix
			// matches the computer name.
			if (ntUsernamePrefix == null)
			{
				return false;
			}
			else
			{
				string netbiosComputerName = SafeNativeMethods.GetComputerName(ComputerNameFormat.Netbios);
				// Only the NetBIOS computer name is compared, case-insensitively; a DNS host name
				// used as the prefix does not count as local.
				return StringComparer.OrdinalIgnoreCase.Equals(netbiosComputerName, ntUsernamePrefix);
			}
		}

		private static string ResolveDomainName(string domainNameCandidate)
		{
			// The lookup requires a directory service and asks for the DNS form, so a NetBIOS
			// prefix such as "CORP" can come back as "corp.example".
			try
			{
				DomainControllerInfo dci = SafeNativeMethods.GetDomainControllerInfo(
					null, domainNameCandidate, null,
					LookupDCFlags.DirectoryServiceRequired | LookupDCFlags.ReturnDnsName);

				return dci.DomainName;
			}
			catch (Win32Exception)
			{
				// Any lookup failure turns into a null domain name instead of an exception, and
				// DomainName caches that null.
				return null;
			}
		}
	}

}
