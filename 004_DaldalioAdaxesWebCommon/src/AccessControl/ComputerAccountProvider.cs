/*
 * Looks up the Active Directory computer account of the machine this code runs on and turns it
 * into a ComputerAccountInfo. GetCurrentComputerAccount reads the machine's domain and NetBIOS
 * name. FindAccountInDirectory then locates the computer object over LDAP and rereads it by DN for
 * its SID, GUID and tokenGroups. CreateAccountInfo converts those binary attributes into Sid and
 * Guid values. Entry and exit are traced through the injected logger, and failures are traced and
 * then rethrown.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl
{
	using System;
	using System.DirectoryServices.Protocols;
	using System.Globalization;
	using Adsi;
	using Interop;
	using Ldap;
	using Resources;
	using Utils;

	public class ComputerAccountProvider : IComputerAccountProvider
	{
		private ILogger logger;

		public ComputerAccountProvider(ILogger logger)
		{
			if (logger == null)
			{
				throw new ArgumentNullException("logger");
			}

			this.logger = logger;
		}

		public ComputerAccountInfo GetCurrentComputerAccount()
		{
			this.logger.Trace("Enter {0}", "ComputerAccountProvider.GetCurrentComputerAccount");

			try
			{
				string currentDomainName = SafeNativeMethods.GetComputerDomainName(null);
				string currentDnsName = SafeNativeMethods.GetComputerName(ComputerNameFormat.NetBios);
				// Computer accounts use the NetBIOS name with a trailing "$" as their
				// sAMAccountName, so a machine named WEB01 is searched as WEB01$.
				string samAccountName = currentDnsName + "$";

				SearchResultEntry currentComputerEntry = FindAccountInDirectory(currentDomainName, samAccountName);
				// When no matching computer object exists, the caller gets
				// DirectoryObjectNotFoundException naming the NetBIOS name.
				if (currentComputerEntry == null)
				{
					throw new DirectoryObjectNotFoundException(
						string.Format(
							CultureInfo.CurrentCulture,
							Strings.ErrorNoComputerAccountFoundTemplate,
							currentDnsName));
				}

				// The fully qualified DNS name is read only after the account is found, and it
				// goes into the result as the host name.
				string dnsHostName = SafeNativeMethods.GetComputerName(ComputerNameFormat.DnsFullyQualified);
				var computerAccount = CreateAccountInfo(currentComputerEntry, dnsHostName);

				this.logger.Trace("Exit {0}", "ComputerAccountProvider.GetCurrentComputerAccount");
				return computerAccount;
			}
			catch (Exception e)
			{
				this.logger.Trace("Exit {0}. Exception {1}", "ComputerAccountProvider.GetCurrentComputerAccount", e);
				// A bare "throw;" keeps the original stack trace after the exit trace is written.
				throw;
			}
		}

		private SearchResultEntry FindAccountInDirectory(string domainName, string samAccountName)
		{
			var directoryIdentifier = new NtdsDirectoryIdentifier(domainName);
			// The root DSE supplies the default naming context used below as the search base.
			var rootDse = NtdsRootDse.GetRootDse(directoryIdentifier);

			var connection = new LdapConnection(directoryIdentifier);
			using (connection)
			{
				// Binds without explicit credentials, then turns off referral chasing so that no
				// other directory server is queried.
				connection.Bind(null);
				connection.SessionOptions.ReferralChasing = ReferralChasingOptions.None;

				// Machine account object may not have a valid DN while account is unknown
				// that's why we need to perform this search
				var helper = new LdapSearchHelper(connection);
				string filter = "(&" +
					FilterBuilder.Create("sAMAccountName", samAccountName) +
					FilterBuilder.CreateObjectTypeFilter("computer") +
				")";
				// The search covers the whole default naming context. An empty result returns
				// null, and if several objects match, only the first is used.
				var searchResult = helper.FetchSubtree(rootDse.DefaultNamingContext, filter, true);

				if (searchResult.Count == 0)
				{
					return null;
				}

				// Load all required attributes
				return helper.FetchSingleEntry(
					searchResult[0].DistinguishedName,
					false,
					"objectSid",
					"objectGuid",
					"tokenGroups");
			}
		}

		private ComputerAccountInfo CreateAccountInfo(SearchResultEntry currentComputerEntry, string dnsHostName)
		{
			var sid = new Sid(LdapSearchHelper.GetBinaryValue(currentComputerEntry, "objectSid", true), 0);
			byte[] objectGuidData = LdapSearchHelper.GetBinaryValue(currentComputerEntry, "objectGuid", false);
			Guid? objectGuid = null;
			if (objectGuidData != null)
			{
				objectGuid = new Guid(objectGuidData);
			}

			byte[][] tokenGroups = LdapSearchHelper.GetBinaryValues(currentComputerEntry, "tokenGroups", false);
			Sid[] sids;
			if (tokenGroups != null)
			{
				sids = Array.ConvertAll(
					tokenGroups,
					x => new Sid(x, 0));
			}
			else
			{
				sids = new Sid[0];
			}

			var computerAccount = new ComputerAccountInfo(sid, currentComputerEntry.DistinguishedName, objectGuid, sids, dnsHostName);

			return computerAccount;
		}
	}
}
