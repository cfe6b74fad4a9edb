using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// The Exchange queries of the service (IAdmExchangeQueries): the configuration objects
	/// (policies, dial plans, servers, databases) of the Exchange organizations that hold the given
	/// recipients, read from the Exchange configuration cache, and the mailbox database selection of
	/// the mailbox storage property patterns.
	/// </summary>
	internal static class ExchangeQueries
	{
		/// <summary>
		/// Selects the database for a new mailbox of <paramref name="targetObj"/>.
		/// </summary>
		/// <param name="allowedMailboxStorageDatabases">The GUIDs of the allowed databases as
		/// strings (the property pattern item stores them so), or null for none.</param>
		public static IAdmExchangeStorageDatabase GetNextMailboxStorageDatabase(
			ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM selectionType, object allowedMailboxStorageDatabases, IAdmTop targetObj)
		{
			return ExchangeMailboxStorageSelector.GetSelector(selectionType)
				.SelectMailboxStorage(targetObj, ToDatabaseGuids(allowedMailboxStorageDatabases));
		}

		/// <summary>
		/// Tells the selector that <paramref name="storageDatabase"/> was used for a mailbox of
		/// <paramref name="targetObj"/>.
		/// </summary>
		public static void NotifyMailBoxStorageDataBaseIsUsed(ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM selectionType,
			object allowedMailboxStorageDatabases, IAdmTop targetObj, IAdmExchangeStorageDatabase storageDatabase)
		{
			ExchangeMailboxStorageSelector.GetSelector(selectionType)
				.NotifyMailboxStorageIsUsed(targetObj, ToDatabaseGuids(allowedMailboxStorageDatabases), storageDatabase);
		}

		public static IAdmObjectReference[] GetExchangeUMDialPlans(string[] recipientPaths)
		{
			return ToReferences(GetOrganizations(recipientPaths)
				.Where(org => org.IsUnifiedMessagingSupported())
				.SelectMany(org => org.GetUMDialPlans(true)));
		}

		/// <summary>
		/// The Exchange servers of the on-premises organizations of the groups.
		/// </summary>
		public static IAdmObjectReference[] GetExpansionServers(string[] groupPaths)
		{
			return ToReferences(GetOrganizations(groupPaths)
				.OfType<OnPremiseExchangeOrganization>()
				.SelectMany(org => org.AdministrativeGroups)
				.SelectMany(group => group.Servers));
		}

		public static IAdmObjectReference[] GetManagedFolderMailboxPolicies(string[] recipientPaths)
		{
			return ToReferences(GetOrganizations(recipientPaths)
				.Where(org => org.AreManagedFolderMailboxPoliciesSupported())
				.SelectMany(org => org.GetManagedFolderPolicies(true)));
		}

		public static IAdmObjectReference[] GetSharingPolicies(string[] recipientPaths)
		{
			return ToReferences(GetOrganizations(recipientPaths)
				.Where(org => org.AreSharingPoliciesSupported())
				.SelectMany(org => org.GetSharingPolicies(true)));
		}

		public static IAdmObjectReference[] GetOwaMailboxPolicies(string[] recipientPaths)
		{
			return ToReferences(GetOrganizations(recipientPaths)
				.Where(org => org.AreOwaMailboxPoliciesSupported())
				.SelectMany(org => org.GetOwaPolicies(true)));
		}

		public static IAdmObjectReference[] GetMobileDevicesMailboxPolicies(string[] recipientPaths)
		{
			return ToReferences(GetOrganizations(recipientPaths)
				.Where(org => org.AreMobileDevicesMailboxPoliciesSupported())
				.SelectMany(org => org.GetMobileDevicesPolicies(true)));
		}

		/// <summary>
		/// The UM mailbox policies of the recipients' organizations; with
		/// <paramref name="filterPoliciesByDialPlan"/>, only those of the dial plans the recipients
		/// are linked to (msExchUMRecipientDialPlanLink).
		/// </summary>
		public static IAdmObjectReference[] GetUMMailboxPolicies(string[] recipientPaths, bool filterPoliciesByDialPlan)
		{
			IEnumerable<UMMailboxPolicy> policies = GetOrganizations(recipientPaths)
				.Where(org => org.IsUnifiedMessagingSupported())
				.SelectMany(org => org.GetUMMailboxPolicies(true));

			if (filterPoliciesByDialPlan && recipientPaths != null && recipientPaths.Length > 0)
			{
				var dialPlanDNs = new HashSet<DN>();
				foreach (string recipientPath in recipientPaths)
				{
					IAdmObject recipient = AdmObjectBinder.BindToObject(new AdsPath(recipientPath));
					string dialPlanDN = AdsiHelper.GetAttributeValue<string>(recipient, "msExchUMRecipientDialPlanLink", null);
					if (!string.IsNullOrEmpty(dialPlanDN))
					{
						dialPlanDNs.Add(new DN(dialPlanDN));
					}
				}

				policies = policies.Where(policy => policy.DialPlan != null && dialPlanDNs.Contains(policy.DialPlan.DN));
			}

			return ToReferences(policies);
		}

		public static IAdmObjectReference[] GetRoleAssignmentPolicies(string[] recipientPaths)
		{
			return ToReferences(GetOrganizations(recipientPaths)
				.Where(org => org.AreRoleAssignmentPoliciesSupported())
				.SelectMany(org => org.GetRoleAssignmentPolicies(true)));
		}

		public static IAdmObjectReference[] GetAddressBookPolicies(string[] recipientPaths)
		{
			return ToReferences(GetOrganizations(recipientPaths)
				.Where(org => org.AreAddressBookPoliciesSupported())
				.SelectMany(org => org.GetAddressBookPolicies(true)));
		}

		public static IAdmObjectReference[] GetRetentionPolicies(string[] recipientPaths)
		{
			return ToReferences(GetOrganizations(recipientPaths)
				.Where(org => org.AreRetentionPoliciesSupported())
				.SelectMany(org => org.GetRetentionPolicies(true)));
		}

		/// <summary>
		/// The Exchange versions of the recipients themselves (msExchVersion), or, without
		/// <paramref name="returnRecipientVersionsOnly"/>, the server versions of their organizations;
		/// each version once.
		/// </summary>
		public static ADM_EXCHANGE_VERSION[] GetExchangeServerVersions(string[] recipientPaths, bool returnRecipientVersionsOnly)
		{
			var versions = new HashSet<ADM_EXCHANGE_VERSION>();
			if (returnRecipientVersionsOnly)
			{
				foreach (string recipientPath in recipientPaths ?? Array.Empty<string>())
				{
					IAdmObject recipient = AdmObjectBinder.BindToObject(new AdsPath(recipientPath));
					versions.Add(ExchangeVersionHelper.ConvertVersionToEnum(ExchangeVersionHelper.GetRecepientExchangeVersion(recipient)));
				}
			}
			else
			{
				foreach (ExchangeOrganization organization in GetOrganizations(recipientPaths))
				{
					versions.UnionWith(organization.GetServerVersions());
				}
			}

			return versions.ToArray();
		}

		/// <summary>
		/// The names of the managed domains of the forest that holds the master account domain
		/// (the domain itself included); empty when the domain is not managed.
		/// </summary>
		public static string[] GetRelatedDomainsForMasterAccount(string masterAccountDomain)
		{
			if (!ManagedDomainServices.TryGetManagedDomain(masterAccountDomain, out ManagedDomain domain)
				|| !ManagedDomainServices.TryGetManagedForest(domain.ForestName, out ManagedForest forest))
			{
				return Array.Empty<string>();
			}

			return forest.AllDomainNames.ToArray();
		}

		/// <summary>
		/// The configuration object with the given id (a GUID, or else a DN) in any organization;
		/// null when there is none.
		/// </summary>
		public static IAdmObjectReference GetConfigurationObject(string id, ExchangeConfigurationObjectReferenceType objType)
		{
			bool isGuid = Guid.TryParse(id, out Guid objectGuid);
			foreach (ExchangeOrganization organization in GetOrganizations(null))
			{
				ExchangeConfigurationObject result;
				bool found = isGuid
					? organization.TryGetObject(objectGuid, out result)
					: organization.TryGetObject(new DN(id), out result);
				if (found)
				{
					return result.BuildObjectReference();
				}
			}

			return null;
		}

		/// <summary>
		/// The paths of the mailbox databases of the on-premises organizations of the recipients.
		/// </summary>
		public static List<AdsPath> GetMailboxStorageDatabases(string[] recipientPaths)
		{
			return GetOrganizations(recipientPaths)
				.OfType<OnPremiseExchangeOrganization>()
				.SelectMany(org => org.AdministrativeGroups)
				.SelectMany(group => group.Servers)
				.SelectMany(server => server.Databases)
				.Select(database => new AdsPath((string)null, database.DN.ToString()))
				.ToList();
		}

		/// <summary>
		/// The organizations that hold the objects at the given paths, each once: the on-premises
		/// organization of the object's forest, or the Exchange Online organization of its Azure AD
		/// domain. Objects outside the operating managed domains are skipped. No paths: all
		/// organizations.
		/// </summary>
		private static IList<ExchangeOrganization> GetOrganizations(string[] objectPaths)
		{
			ExchangeConfiguration configuration = ExchangeConfigurationCache.Instance.ExchangeConfiguration;
			if (objectPaths == null || objectPaths.Length == 0)
			{
				return configuration.Organizations;
			}

			var result = new List<ExchangeOrganization>();
			foreach (string objectPath in objectPaths)
			{
				ManagedDomain managedDomain = ManagedDomainServices.GetManagedDomainFor(new AdsPath(objectPath), false);
				if (managedDomain == null || !managedDomain.Status.IsOperating)
				{
					continue;
				}

				ExchangeOrganization organization = null;
				if (managedDomain.DirectoryType == DirectoryType.AzureAD)
				{
					if (configuration.Queries.TryGetM365Organization(managedDomain.Guid, out ExchangeOnlineOrganization onlineOrganization))
					{
						organization = onlineOrganization;
					}
				}
				else if (configuration.Queries.TryGetOnPremiseOrganization(managedDomain.ForestName, out OnPremiseExchangeOrganization onPremiseOrganization))
				{
					organization = onPremiseOrganization;
				}

				if (organization != null && !result.Contains(organization))
				{
					result.Add(organization);
				}
			}

			return result;
		}

		private static IAdmObjectReference[] ToReferences(IEnumerable<ExchangeConfigurationObject> objects)
		{
			return objects.Select(obj => (IAdmObjectReference)obj.BuildObjectReference()).ToArray();
		}

		private static Guid[] ToDatabaseGuids(object allowedMailboxStorageDatabases)
		{
			if (allowedMailboxStorageDatabases == null)
			{
				return Array.Empty<Guid>();
			}

			return AdsiConvert.ToArray<string>(allowedMailboxStorageDatabases).Select(Guid.Parse).ToArray();
		}
	}
}
