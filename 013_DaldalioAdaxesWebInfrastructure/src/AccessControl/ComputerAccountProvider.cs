/*
 * Finds the directory account of the machine this code runs on and caches it in the instance.
 * GetCurrentComputerAccount uses double-checked locking, so the first successful call runs
 * FetchCurrentComputerAccount and later calls reuse its result. The fetch forms the account name
 * from the machine's NetBIOS name and finds the computer object in its domain with two LDAP reads:
 * a subtree search by name, then a read by DN for objectSid, objectGuid and tokenGroups.
 * CreateAccountInfo turns that entry and the fully qualified DNS host name into a
 * ComputerAccountInfo.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading;
using System.DirectoryServices.Protocols;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Web.Infrastructure.Resources;
using Strings = Daldalio.Adaxes.Web.Infrastructure.Resources.Strings;

namespace Daldalio.Adaxes.Web.Infrastructure.AccessControl
{
	/// <summary>
	/// The cache is an instance field and the registration is per dependency, so each resolved
	/// instance queries the directory on its own first use.
	/// </summary>
	[ServiceRegistration(typeof(IComputerAccountProvider), scope: ServiceRegistrationScope.PerDependency)]
	public class ComputerAccountProvider : IComputerAccountProvider
	{
		private readonly ILogger logger;

		/// <summary>
		/// Stays null until a fetch succeeds; if the fetch throws, the field is left null and the
		/// next call tries again.
		/// </summary>
		private ComputerAccountInfo currentComputerAccount;
		private readonly object currentComputerAccountSyncRoot = new object();


		#region Constructor
		public ComputerAccountProvider(ILogger logger)
		{
			if (logger == null)
			{
				throw new ArgumentNullException("logger");
			}

			this.logger = logger;
		}
		#endregion // Constructor


		#region Public Methods
		/// <summary>
		/// Reads the field outside the lock and locks only when it is null, so once the account is
		/// loaded no call takes the lock. A missing account surfaces as
		/// DirectoryObjectNotFoundException from the fetch.
		/// </summary>
		public ComputerAccountInfo GetCurrentComputerAccount()
		{
			if (currentComputerAccount == null)
			{
				lock (currentComputerAccountSyncRoot)
				{
					if (currentComputerAccount == null)
					{
						ComputerAccountInfo computerAccount = FetchCurrentComputerAccount();
						// Keeps the writes that build the object ordered before the reference is
						// stored, so a thread reading the field without the lock sees a complete
						// object.
						Thread.MemoryBarrier();
						currentComputerAccount = computerAccount;
					}
				}
			}

			return currentComputerAccount;
		}
		#endregion // Public Methods


		#region Private Methods
		private ComputerAccountInfo FetchCurrentComputerAccount()
		{
			logger.Trace(LogStrings.EnterMethodTemplate, "ComputerAccountProvider.FetchCurrentComputerAccount");

			try
			{
				string domainName = SafeNativeMethods.GetComputerDomainName(null);
				string hostName = SafeNativeMethods.GetComputerName(ComputerNameFormat.Netbios);
				// A computer account's sAMAccountName is its NetBIOS name with a trailing "$", so
				// host WEB01 is looked up as "WEB01$".
				string accountName = hostName + "$";

				SearchResultEntry foundElement = FindAccountInDirectory(domainName, accountName);

				// Null means the subtree search found no computer object with that name.
				if (foundElement == null)
				{
					string errMessage = string.Format(
                        CultureInfo.CurrentCulture, 
                        Strings.ErrorNoComputerAccountFoundTemplate, 
                        hostName
                    );

					throw new DirectoryObjectNotFoundException(errMessage);
				}

				string dnsHostName = SafeNativeMethods.GetComputerName(ComputerNameFormat.DnsFullyQualified);
				ComputerAccountInfo info = CreateAccountInfo(foundElement, dnsHostName);

				logger.Trace(LogStrings.ExitMethodTemplate, "ComputerAccountProvider.FetchCurrentComputerAccount");

				return info;
			}
			catch (Exception ex)
			{
				// Logs the failure and rethrows with "throw;" so the original exception and stack
				// reach the caller.
				logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "ComputerAccountProvider.FetchCurrentComputerAccount", ex);

				throw;
			}
		}

		/// <summary>
		/// Returns null when no match is found; otherwise returns the entry read by DN, not the
		/// search hit.
		/// </summary>
		private static SearchResultEntry FindAccountInDirectory(string domainName, string samAccountName)
		{
			NtdsDirectoryIdentifier dirId = new NtdsDirectoryIdentifier(domainName);
			// The root DSE supplies the domain's default naming context, used below as the search
			// base.
			NtdsRootDse rootDse = NtdsRootDse.GetRootDse(dirId);

			LdapConnection ldapConnection = new LdapConnection(dirId);
			using (ldapConnection)
			{
				// Binding with a null credential uses the credentials of the current process.
				ldapConnection.Bind((NetworkCredential)null);
				// Referrals are not followed, so both reads are answered by the domain server this
				// connection reaches.
				ldapConnection.SessionOptions.ReferralChasing = ReferralChasingOptions.None;

				LdapSearchHelper ldapReader = new LdapSearchHelper(ldapConnection);

				string filter =

					"(&" +
					FilterBuilder.Create("sAMAccountName", samAccountName) +
					FilterBuilder.CreateObjectTypeFilter("computer") +
					")";

				// We need to do a subtree-search with value of sAMAccountName attribute as a filter 
				// to obtain distinguishedName of the current computer account.
				SearchResultEntryCollection foundEntries = ldapReader.FetchSubtree(
                    rootDse.DefaultNamingContext, 
                    filter, 
                    true
                );

				// With several matches only the first is used. The second read goes by DN because
				// tokenGroups is a constructed attribute that the directory returns only for
				// base-scope reads.
				if (foundEntries.Count == 0)
				{
					return null;
				}

				// Now we need to fetch an sid, guid and token groups (groups, in which our account is contained) 
				// of the current computer account.
				SearchResultEntry foundEntry = ldapReader.FetchSingleEntry(
                    foundEntries[0].DistinguishedName, 
                    false, 
                    new[] 
                    { 
                        "objectSid",
						"objectGuid",
						"tokenGroups"
					}
                );

				return foundEntry;
			}
		}

		/// <summary>
		/// objectSid is read as required, while objectGuid and tokenGroups are optional: a missing
		/// GUID gives a null Guid, and missing tokenGroups give an empty set rather than null.
		/// </summary>
		private static ComputerAccountInfo CreateAccountInfo(SearchResultEntry currentComputerEntry, string dnsHostName)
		{
			byte[] objectSid = LdapSearchHelper.GetBinaryValue(currentComputerEntry, "objectSid", true);
			Sid sid = new Sid(objectSid);

			byte[] objectGuidData = LdapSearchHelper.GetBinaryValue(currentComputerEntry, "objectGuid", false);
			Guid? guid = null;
			if (objectGuidData != null)
			{
				guid = new Guid(objectGuidData);
			}

			byte[][] tokenGroupsData = LdapSearchHelper.GetBinaryValues(currentComputerEntry, "tokenGroups", false);
			Sid[] tokenGroups;
			if (tokenGroupsData != null)
				tokenGroups = Array.ConvertAll(tokenGroupsData, (x => new Sid(x)));
			else
				tokenGroups = Array.Empty<Sid>();

			ComputerAccountInfo info = new ComputerAccountInfo(
                sid, 
                currentComputerEntry.DistinguishedName, 
                guid, 
                new HashSet<Sid>(tokenGroups),
				dnsHostName
            );

			return info;
		}
		#endregion // Private Methods
	}
}
