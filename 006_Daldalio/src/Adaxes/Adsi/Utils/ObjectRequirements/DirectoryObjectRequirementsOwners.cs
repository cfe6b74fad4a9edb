using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Utils.ObjectRequirements
{
	/// <summary>
	/// Provides owners initial search criteria. The criteria is created on the basis of the managed domains
	/// types.
	/// </summary>
	internal class DirectoryObjectRequirementsOwners : DirectoryObjectRequirementsBase
	{
		/// <summary>
		/// Objects paths to provide requirements for.
		/// </summary>
		private readonly IReadOnlyList<AdsPath> objectPaths;

		/// <summary>
		/// <c>args</c> Type:<see cref="int"/> group type flags (<see cref="AzureADGroupType"/>)
		/// overriding the one defined in the origianl group.
		/// Key: groupType
		/// </summary>
		private int? groupTypeParam;

		public DirectoryObjectRequirementsOwners(AdmDirectoryObjectRequirementsArgs args)
			: base(args)
		{
			ExceptionHelper.ThrowIfNull(args, "args");
			objectPaths = args.ObjectPaths;
			var groupType = args.GetParameter("groupType");
			if (groupType != null)
			{
				// The stored parameter is cast straight to int, so a value of any other boxed type
				// throws here.
				groupTypeParam = (int)groupType;
			}
		}

		/// <inheritdoc />
		public override AdmDirectoryObjectRequirements Create()
		{
			// An explicit ObjectType takes precedence. Otherwise the class of the object is read,
			// and it stays null when there is no object.
			var objectClass = !string.IsNullOrEmpty(ObjectType)
				? ObjectType
				: ((IADs)Object)?.Class;
			var domainTypes = ManagedDomains.GetDomainTypes(Domains);
			// Only a context made up solely of Azure AD domains counts. Any mix with Active
			// Directory makes the flags differ from this value.
			var isAzureGroup = domainTypes == DirectoryTypes.AzureAD
				&& !string.IsNullOrEmpty(objectClass)
				&& (objectClass.Equals("group", System.StringComparison.OrdinalIgnoreCase));
			// The synced path needs all four conditions. With more than one domain, with no
			// object, or with an on-premises domain that is not managed, the group falls through
			// to the general path below.
			if ((isAzureGroup)
				&& (Object != null)
				&& (Domains.Count == 1)
				&& (IsSyncedWithManagedOnPremDomain(Object, out var onPremDomainName)))
			{
				// onPremDomainName is set only when IsSyncedWithManagedOnPremDomain returns true,
				// and the && chain calls it last, so its value is never read unset here.
				return CreateForSyncedAzureGroup(Object, Domains.ElementAt(0), onPremDomainName);
			}

			var result = new AdmDirectoryObjectRequirements();
			var defaultDomain = Domains.Count > 0 ? Domains.ElementAt(0) : null;
			result.DefaultDomain = defaultDomain;

			string[] allowedDomains;
			// Domains allowed for an Active Directory context or for an organizational unit are
			// all managed domains. Otherwise they come from the rules for the adm-ManagedByList
			// property.
			if ((domainTypes.HasFlag(DirectoryTypes.OnPremise))
				|| ((!string.IsNullOrEmpty(objectClass))
					&& (objectClass.Equals("organizationalUnit", System.StringComparison.OrdinalIgnoreCase))))
			{
				allowedDomains = [.. ManagedDomains.Domains.Keys];
			}
			else
			{
				var requirementsArgs = new AdmDirectoryObjectRequirementsArgs {
					Target = DirectoryObjectRequirementsTarget.PropertyValue,
					ObjectPaths = objectPaths,
					ObjectType = ObjectType
				};
				requirementsArgs.SetParameter("propertyName", "adm-ManagedByList");
				var domainsDesc = new DirectoryObjectRequirementsPropertyValue(requirementsArgs);
				// A null result becomes an empty array, which leaves AllowedDomains empty.
				allowedDomains = domainsDesc.GetAllowedDomains(out var message)?.ToArray() ?? [];
			}

			// The empty guard also covers an empty array from the property path above.
			if (!allowedDomains.IsNullOrEmpty())
			{
				result.AllowedDomains.AddRange(allowedDomains);
			}

			if (isAzureGroup)
			{
				// allowedDomains is never null here, since the property path turns a null result
				// into an empty array.
				SetCriteriaForAzureGroups(result, Object, allowedDomains);
			}
			else
			{
				result.DefaultCriteria = new Criteria()
					.AddTypes(new string[] { "user", "group" })
				;
			}

			return result;
		}

		/// <summary>
		/// Creates requirements for the Azure AD group synced with a managed AD domain.
		/// User and group may be of any type that is in the managed AD domain the group is synced with.
		/// Azure AD users synced in the managed AD domain are also allowed.
		/// </summary>
		private AdmDirectoryObjectRequirements CreateForSyncedAzureGroup(
			IAdmObject group,
			string azureDomain,
			string syncedOnPremDomain)
		{
			var result = new AdmDirectoryObjectRequirements {
				DefaultDomain = syncedOnPremDomain
			};
			// The Azure domain is allowed, while the synced on-premises domain is the default
			// shown. It is added to the allowed list only through the loop below.
			result.AllowedDomains.Add(azureDomain);
			var azureCriteria = CriteriaFor.SyncedExchangeGroups(onPrem: false, group, ManagedDomains);
			result.DefaultCriteria = azureCriteria;
			result.DomainCriteria[azureDomain] = azureCriteria;

			var domainsToSearchIn = ManagedDomains
				.GetDomainsFromForestAzureObjectSyncedWith(group)
				?.ToArray()
				?? ([]);
			var knownDomains = new HashSet<string>(domainsToSearchIn, System.StringComparer.OrdinalIgnoreCase);

			// Each early return below keeps the requirements that allow only the Azure domain,
			// with the on-premises domain still set as the default.
			if (knownDomains.Count == 0)
				return result;

			if (!ManagedDomains.Domains.TryGetValue(azureDomain, out var azureDomainInfo))
				return result;

			var syncedDomains = azureDomainInfo.SyncedDomainNames;
			if (syncedDomains.IsNullOrEmpty())
				return result;

			Criteria onPremCriteria = null;
			// Only domains that are both synced into the Azure domain and in the group's forest
			// are allowed. For example, if the synced domains are A and B and the forest gives
			// only b, only B is added, since the set ignores case.
			foreach (var domainName in syncedDomains)
			{
				if (!knownDomains.Contains(domainName))
					continue;
				result.AllowedDomains.Add(domainName);
				// One on-premises criteria object is built on the first matching domain and then
				// shared by every later match, so it is never built when no synced domain is
				// known.
				result.DomainCriteria[domainName] = onPremCriteria
					?? (onPremCriteria = CriteriaFor
						.SyncedExchangeGroups(onPrem: true, group, ManagedDomains));
			}

			return result;
		}

		/// <summary>
		/// Checks whether the object is a synced Azure AD object whose on-prem domain
		/// is managed in Adaxes.
		/// </summary>
		private bool IsSyncedWithManagedOnPremDomain(IAdmObject obj, out string syncedDomain)
		{
			syncedDomain = null;
			if (obj == null)
				return false;
			if (!AzureOps.IsSynced(obj))
				return false;

			// Passing silent: false means a failed read of the attribute is not suppressed by this
			// call.
			syncedDomain = AdsiHelper.GetAttributeValue<string>(
				obj, "onPremisesDomainName", null, reloadValue: false);
			// The out value stays set even when the domain is not managed, but the method returns
			// false in that case.
			return (!string.IsNullOrEmpty(syncedDomain))
				&& ManagedDomains.Domains.ContainsKey(syncedDomain);
		}

		/// <summary>
		/// Sets search criteria based on Azure AD group type. The idea is to narrow the list of
		/// items that are shown to the user so that they can not select a wrond item (e.g. an O365 group
		/// as an exchange distribution list owner).
		/// </summary>
		private void SetCriteriaForAzureGroups(
			AdmDirectoryObjectRequirements result,
			IAdmObject group,
			IEnumerable<string> domains)
		{
			Criteria originalExchCriteria, exchOptionForOnPrem;
			// A groupType passed in the args wins over the group's stored adm-AzureGroupType. When
			// neither exists, the type is None and the user-or-group branch applies.
			var groupType = groupTypeParam.HasValue
				? (AzureADGroupType)groupTypeParam.Value
				: group == null
					? AzureADGroupType.Unknown
					: AdsiHelper.GetAttributeValue(
						group, "adm-AzureGroupType", AzureADGroupType.Unknown, reloadValue: false);
			// The Exchange and Office365 types limit the results to mailboxes, mail-enabled users,
			// mail-enabled security groups and room mailboxes.
			if ((groupType == AzureADGroupType.Distribution)
				|| (groupType == AzureADGroupType.Microsoft365))
			{
				originalExchCriteria = CriteriaFor.ExchangeGroups();

				// On-prem domain search should not show cloud-only groups.
				exchOptionForOnPrem = CriteriaFor.ExchangeGroupsInSyncedDomain();
			}
			else if ((groupType == AzureADGroupType.Security)
				|| (groupType == AzureADGroupType.Microsoft365))
			{
				originalExchCriteria = new Criteria()
					.AddType("user")
				;
				// On-premises domains get the same type filter, minus objects not synced to Azure.
				exchOptionForOnPrem = CriteriaOps.ExcludeNotSyncedToAzure(originalExchCriteria);
			}
			else
			{
				originalExchCriteria = new Criteria()
					.AddTypes(new string[] { "user", "group" });
				exchOptionForOnPrem = CriteriaOps.ExcludeNotSyncedToAzure(originalExchCriteria);
			}
			var azureCriteria = (group != null)
				? CriteriaOps.AddCriteriaForSyncedAzureObjects(
					group, originalExchCriteria, ManagedDomains)
				: originalExchCriteria;

			result.DefaultCriteria = originalExchCriteria;
			// The loop below may replace this entry when the default domain is also in the allowed
			// list. It then gets the criteria for its own domain type.
			result.DomainCriteria[result.DefaultDomain] = azureCriteria;
			foreach (var domain in domains)
			{
				if (ManagedDomains.GetDomainType(domain) == DirectoryType.AzureAD)
				{
					result.DomainCriteria[domain] = azureCriteria;
				}
				else
				{
					result.DomainCriteria[domain] = exchOptionForOnPrem;
				}
			}
		}

		/// <summary>
		/// Groups criteria building methods.
		/// </summary>
		private static class CriteriaFor
		{
			public static Criteria SyncedExchangeGroups(
				bool onPrem,
				IAdmObject group,
				ManagedDomainOps ops)
			{
				var result = new Criteria();
				result.AddType("user");
				result.AddType("adm-LinkedMailbox");
				// Results must also match the recipient type filter. Objects whose
				// msExchRecipientTypeDetails is empty pass as well.
				result = result.And(SyncedDomainRecipientTypeDetails(), true);
				if (onPrem)
				{
					result = CriteriaOps.ExcludeNotSyncedToAzure(result);
				}
				else if (group != null)
				{
					result = CriteriaOps.AddCriteriaForSyncedAzureObjects(
						group, result, ops);
				}
				return result;
			}

			public static Criteria ExchangeGroups()
			{
				var result = new Criteria();
				AddType.UserMailboxesAndMailEnabledUsers(result);
				AddType.MailEnabledSecurityGroups(result);
				result.AddType("adm-RoomMailbox");
				return result;
			}

			public static Criteria ExchangeGroupsInSyncedDomain()
			{
				var result = new Criteria();
				result.AddType("user");
				AddType.UniversalSecurityGroupsWithEmail(result);
				result.AddType("adm-RoomMailbox");
				result.AddType("adm-LinkedMailbox");
				// Cloud-only objects are left out so that the on-premises search shows only what
				// is synced to Azure.
				return CriteriaOps.ExcludeNotSyncedToAzure(result);
			}

			private static Criteria SyncedDomainRecipientTypeDetails()
			{
				var include = new List<long> {
					1L,             // UserMailbox
					2L,             // LinkedMailbox
					4L,             // SharedMailbox
					8L,             // LegacyMailbox
					64L,            // RoomMailbox
					128L,           // EquipmentMailbox
					1024L,          // MailboxPlan
					65536L,         // DynamicDistributionGroup
					524288L,        // GroupMailbox
					2147483648L,    // MailUniversalDistributionGroup
					34359738368L,   // RemoteUserMailbox
					137438953472L,  // MailUniversalSecurityGroup
					274877906944L,  // RemoteRoomMailbox
				};
				// "*" applies the recipient type filter to any object class. The Or lets an object
				// match either by a listed value or by having no value at all.
				return new Criteria().AddType("*",
					new CompoundCriteriaItem {
						LogicalOperator = LogicalOperator.Or,
						Items = {
							new SimpleCriteriaItem {
								Property = "msExchRecipientTypeDetails",
								Operator = "eq",
								ValueLogicalOperator = LogicalOperator.Or,
							}.AddValues(include),
							new SimpleCriteriaItem {
								Property = "msExchRecipientTypeDetails",
								Operator = "empty",
								Values = { true }
							}
						}
					}
				);
			}
		}

		/// <summary>
		/// Types criteria building methods.
		/// </summary>
		private static class AddType
		{
			public static void UserMailboxesAndMailEnabledUsers(Criteria criteria)
			{
				criteria.AddType(
					"user",
					new CompoundCriteriaItem {
						LogicalOperator = LogicalOperator.Or,
						Items = {
							new SimpleCriteriaItem {
								Property = "adm-SearchAttrMailboxType",
								Operator = "eq",
								Values = { "any" }
							},
							new SimpleCriteriaItem {
								Property = "adm-SearchAttrMailEnabled",
								Operator = "eq",
								Values = { true }
							}
						}
					});
			}

			public static void MailEnabledSecurityGroups(Criteria criteria)
			{
				criteria.AddType(
					"group",
					new CompoundCriteriaItem {
						LogicalOperator = LogicalOperator.And,
						Items = {
							new SimpleCriteriaItem {
								// Both conditions must hold. The group must be a mail-enabled
								// security group and must not be a Microsoft 365 group.
								Property = "adm-SearchAttrGroupType",
								Operator = "eq",
								Values = { "mail-enabled security" }
							},
							new SimpleCriteriaItem {
								Property = "adm-SearchAttrGroupType",
								Operator = "ne",
								Values = { "microsoft 365" }
							}
						}
					});
			}

			public static void UniversalSecurityGroupsWithEmail(Criteria criteria)
			{
				criteria.AddType("group",
					new CompoundCriteriaItem {
						LogicalOperator = LogicalOperator.And,
						Items = {
							new SimpleCriteriaItem {
								Property = "mail",
								Operator = "empty",
								Values = { false }
							},
							new SimpleCriteriaItem {
								Property = "adm-SearchAttrGroupType",
								Operator = "eq",
								Values = { "universal security" }
							}
						}
					});
			}
		}
	}
}
