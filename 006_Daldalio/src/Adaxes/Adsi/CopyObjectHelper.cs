/*
 * Computes what to carry over when one directory object is copied to another: the groups the
 * source directly belongs to, the members of a source group, and the source's Microsoft 365
 * location and licenses mapped onto the destination's tenant. The two group methods take a
 * non-pipelined form of the destination that carries its property list, build membership
 * requirements from it, and pass the search criteria to FindsObjects. FindsObjects searches each
 * operating managed domain that those requirements allow and merges the results. The Microsoft 365
 * method needs no search and works only from the tenants associated with the two objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Utils.ObjectRequirements;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi
{
	internal static class CopyObjectHelper
	{
		/// <summary>
		/// Returns the GUIDs of the groups the source directly belongs to that the destination can
		/// join. The source's primary group, Azure AD groups with dynamic membership and rule-based
		/// groups are left out. Groups that the requirements filter out of the search never appear,
		/// so the result can be shorter than the source's list.
		/// </summary>
		public static Guid[] GetGroupMembershipToCopy(IAdmObject source, IAdmObject
			destination)
		{
			source = source.AsNonPipelined();
			// The destination's property list is copied onto its non-pipelined form so the
			// requirements below are built from the destination's current property values.
			IAdmObject parameter = destination.AsNonPipelined();
			((IAdmPropertyList)destination)
				.CopyTo((IAdmPropertyList)parameter);
			// Each value is the 16-byte binary form of a group GUID; new Guid(byte[]) turns it
			// back into a GUID for the search.
			byte[][] directGroups = source
				.GetAttributeValues<byte[]>("adm-DirectMemberOfGuid", false);
			// With no direct groups the method returns at once, without searching.
			if (directGroups == null || directGroups.Length == 0)
			{
				return Array.Empty<Guid>();
			}
			// Compared below with each group's primaryGroupToken; when this value is missing, no
			// group is treated as the primary one.
			int? primaryGroupId = source
				.GetAttributeValue<int?>("primaryGroupID", null, false);
			DirectoryObjectRequirementsGroupMembership requirements =
				new DirectoryObjectRequirementsGroupMembership
					(DirectoryObjectRequirementsTarget.MemberOf, parameter);
			string[] propertiesToLoad = new string[]
			{
				"objectGuid",
				"primaryGroupToken",
				"adm-DirectoryType",
				"adm-AzureDynamicMembership",
				"adm-GroupMembershipType"
			};
			// One search matches any of the GUIDs, limited by the MemberOf requirements, and reads
			// back only the listed attributes.
			List<AdmSearchResult> directGroupResults = FindsObjects
				(Daldalio.Adaxes.Directory.Criteria.Criteria.Create(directGroups
					.Select(x => new Guid(x)), "*"), requirements
				.Create(), propertiesToLoad);
			List<Guid> availableDirectGroups = new List<Guid>(directGroupResults
				.Count);
			foreach (AdmSearchResult directGroup in directGroupResults)
			{
				int? groupPrimaryGroupId = directGroup.GetValue<int?>
					("primaryGroupToken");
				// A group counts as primary only when both numbers exist and are equal, e.g.
				// primaryGroupID 1105 and token 1105; such a group is skipped.
				if (groupPrimaryGroupId == null || primaryGroupId == null ||
					groupPrimaryGroupId.Value != primaryGroupId.Value)
				{
					// Azure AD groups with dynamic membership are skipped here, and groups of any
					// directory with a rule-based membership type are skipped just below.
					if (directGroup.GetValue<int>("adm-DirectoryType") !=
							(int)DirectoryType.AzureAD ||
						!directGroup.GetValue<bool>("adm-AzureDynamicMembership"))
					{
						if (directGroup.GetValue<int>("adm-GroupMembershipType") ==
							(int)Interop.Adsi.PersistentObjects.ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_RULEBASED)
						{
							continue;
						}
						// Results that have no objectGuid are dropped.
						Guid? objectGuid = directGroup.GetObjectGuid();
						if (objectGuid != null)
						{
							availableDirectGroups.Add(objectGuid.Value);
						}
					}
				}
			}
			return availableDirectGroups.ToArray();
		}

		/// <summary>
		/// Returns the GUIDs of the source group's members that meet the Members requirements built
		/// from the destination, resolving the member DNs through searches of at most 1000 members
		/// each.
		/// </summary>
		public static Guid[] GetGroupMembersToCopy(IAdmObject source, IAdmObject
			destination)
		{
			source = source.AsNonPipelined();
			IAdmObject parameter = destination.AsNonPipelined();
			((IAdmPropertyList)destination)
				.CopyTo((IAdmPropertyList)parameter);
			// Member DNs of the source group; a null or empty value ends the method before any
			// search.
			string[] members = source.GetRangeValue<string>("member");
			if (members == null || members.Length == 0)
			{
				return Array.Empty<Guid>();
			}
			IAdmDirectoryObjectRequirements requirements =
				new DirectoryObjectRequirementsGroupMembership
					(DirectoryObjectRequirementsTarget.Members, parameter)
					.Create();
			List<Guid> memberGuids = new List<Guid>(members.Length);
			// OR-list of match conditions for the current batch; the same list is reused and
			// cleared after each search.
			CompoundCriteriaItem distinguishedNameCriteria = new
				CompoundCriteriaItem()
				{
					LogicalOperator = LogicalOperator.Or
				};
			for (int i = 0; i < members.Length; i++)
			{
				distinguishedNameCriteria.Items.Add(SimpleCriteriaItem
					.CreateEqual("distinguishedName", members[i]));
				// When the leaf RDN value parses as a SID, as in a foreign security principal's
				// DN, the member is also matched by objectSid. Foreign security principals are
				// excluded below, so only the object that holds that SID can match.
				DN tempDn = new DN(members[i]);
				Rdn tempRdn = tempDn.Leaf;
				if (Sid.TryParse(tempRdn.Value, out Sid objectSid))
				{
					distinguishedNameCriteria.Items.Add(SimpleCriteriaItem
						.CreateEqual("objectSid",
							objectSid.GetBinaryForm()));
				}
				// A batch is flushed every 1000 members and at the last one: with 2500 members,
				// searches run at i = 999, 1999 and 2499, covering 1000, 1000 and 500 members.
				if (i % 1000 == 999 || i == members.Length - 1)
				{
					// The batch's OR-list is ANDed with a condition that excludes
					// foreignSecurityPrincipal objects.
					CompoundCriteriaItem tempCriteria = new CompoundCriteriaItem();
					tempCriteria.Items.Add(distinguishedNameCriteria);
					tempCriteria.Items.Add(SimpleCriteriaItem.CreateNotEqual
						("adm-SearchAttrObjectType",
							"foreignSecurityPrincipal"));
					tempCriteria.LogicalOperator = LogicalOperator.And;
					string[] propertiesToLoad = new string[]
					{
						"objectGuid",
					};
					List<AdmSearchResult> results = FindsObjects
						(new Daldalio.Adaxes.Directory.Criteria.Criteria
						(tempCriteria, "*"), requirements, propertiesToLoad);
					foreach (AdmSearchResult result in results)
					{
						Guid? memberGuid = result.GetObjectGuid();
						if (memberGuid != null)
						{
							memberGuids.Add(memberGuid.Value);
						}
					}
					// Empties the shared OR-list for the next batch; tempCriteria is rebuilt each
					// time.
					distinguishedNameCriteria.Items.Clear();
				}
			}
			return memberGuids.ToArray();
		}

		/// <summary>
		/// Builds Microsoft 365 settings for the destination from the source's: its location and
		/// each assigned license whose SKU is enabled in the destination's tenant, with service
		/// plans mapped by name. Returns null when either object has no associated tenant or is not
		/// a Microsoft 365 account, or when the source's M365ObjectId is empty.
		/// </summary>
		public static IAdmM365AccountProperties GetM365PropertiesToCopy(IAdmObject source, IAdmObject destination)
		{
			Daldalio.Adaxes.Adsi.Microsoft365.M365Tenant sourceTenant =
				Daldalio.Adaxes.Adsi.Microsoft365.M365TenantManager.Instance.GetAssociatedTenant(source);
			if (sourceTenant == null)
			{
				return null;
			}
			Daldalio.Adaxes.Interop.Adsi.Microsoft365.IAdmM365Account sourcePipelined =
				source as Daldalio.Adaxes.Interop.Adsi.Microsoft365.IAdmM365Account;
			if (sourcePipelined == null || sourcePipelined.M365ObjectId == Guid.Empty)
			{
				return null;
			}
			if (!(destination is Daldalio.Adaxes.Interop.Adsi.Microsoft365.IAdmM365Account))
			{
				return null;
			}
			Daldalio.Adaxes.Adsi.Microsoft365.M365Tenant destinationTenant =
				Daldalio.Adaxes.Adsi.Microsoft365.M365TenantManager.Instance.GetAssociatedTenant(destination);
			if (destinationTenant == null)
			{
				return null;
			}

			Daldalio.Adaxes.Interop.Adsi.Microsoft365.IAdmM365AccountProperties sourceProperties = sourcePipelined.GetMicrosoft365Properties();
			// Every value built here is marked as not modifiable: the location, the licenses and
			// the services.
			Daldalio.Adaxes.Adsi.CloudServices.AdmM365AccountProperties result =
				new Daldalio.Adaxes.Adsi.CloudServices.AdmM365AccountProperties
			{
				Location = sourceProperties.Location,
				LocationModificationEnabled = false
			};

			Daldalio.Adaxes.Interop.Adsi.Microsoft365.IAdmM365License[] sourceLicenses = sourceProperties.Licenses;
			// With no source licenses the result holds only the location and Licenses is left
			// unset.
			if (sourceLicenses.Length == 0)
			{
				return result;
			}

			// Enabled destination SKUs keyed by part number, ignoring case; two enabled SKUs whose
			// part numbers differ only in case make ToDictionary throw.
			Dictionary<string, Daldalio.Adaxes.Adsi.Microsoft365.M365Sku> destinationSkusByPartNumber =
				destinationTenant.Skus
					.Where(s => s.Enabled)
					.ToDictionary(s => s.SkuPartNumber, StringComparer.OrdinalIgnoreCase);

			List<Daldalio.Adaxes.Interop.Adsi.Microsoft365.IAdmM365License> licenses =
				new List<Daldalio.Adaxes.Interop.Adsi.Microsoft365.IAdmM365License>(sourceLicenses.Length);
			foreach (Daldalio.Adaxes.Interop.Adsi.Microsoft365.IAdmM365License sourceLicense in sourceLicenses)
			{
				// Unassigned source licenses are dropped, and so are those whose SKU has no
				// enabled counterpart in the destination tenant.
				if (!sourceLicense.Assigned || !destinationSkusByPartNumber.TryGetValue(sourceLicense.Sku.SkuPartNumber, out Daldalio.Adaxes.Adsi.Microsoft365.M365Sku destinationSku))
				{
					continue;
				}

				Daldalio.Adaxes.Adsi.CloudServices.AdmM365License license = new Daldalio.Adaxes.Adsi.CloudServices.AdmM365License
					(destinationSku.ToAdmSkuInfo(), null)
				{
					Assigned = true,
					AssignedModificationEnabled = false
				};

				foreach (Daldalio.Adaxes.Interop.Adsi.Microsoft365.IAdmM365ServiceAssignment sourceService in sourceLicense.Services)
				{
					// Service plans are matched by exact, case-sensitive name. Plans that the
					// destination SKU lacks are left out, and the rest keep the source's assigned
					// state.
					Daldalio.Adaxes.Adsi.CloudServices.AdmM365Service destinationService = destinationSku.Services
						.FirstOrDefault(s => s.ServiceName == sourceService.Service.ServiceName);
					if (destinationService == null)
					{
						continue;
					}

					license.AddService(new Daldalio.Adaxes.Adsi.CloudServices.AdmM365ServiceAssignment(destinationService)
					{
						Assigned = sourceService.Assigned,
						AssignedModificationEnabled = false
					});
				}

				licenses.Add(license);
			}

			result.Licenses = licenses.ToArray();
			return result;
		}

		/// <summary>
		/// Runs the criteria in each operating managed domain allowed by the requirements, ANDed
		/// with that domain's own criteria or with the default ones. It returns all results
		/// together, in domain order.
		/// </summary>
		private static List<AdmSearchResult> FindsObjects(Daldalio.Adaxes.Directory
			.Criteria.Criteria criteria, IAdmDirectoryObjectRequirements requirements,
			string[] propertiesToFetch)
		{
			// Per-domain criteria keyed by domain name, ignoring case; two keys that differ only
			// in case make ToDictionary throw.
			IDictionary<string, IAdmCriteria> domainCriteriaIndex =
				requirements.DomainCriteria
					.ToDictionary(
						pair => pair.Key,
						pair => (IAdmCriteria)pair.Value,
						StringComparer.OrdinalIgnoreCase);
			IList<ManagedDomain> managedDomains;
			// An empty AllowedDomains list means every managed domain is searched.
			if (requirements.AllowedDomains.Length != 0)
			{
				managedDomains = ManagedDomainServices
					.GetManagedDomains(requirements.AllowedDomains);
			}
			else
			{
				managedDomains = ManagedDomainServices.AllManagedDomains;
			}
			List<AdmSearchResult> searchResults = new List<AdmSearchResult>();
			foreach (Daldalio.Adaxes.Directory.Configuration.ManagedDomain managedDomain
				in managedDomains)
			{
				// Domains that are not operating are skipped without an error, so their objects
				// are simply absent from the result.
				if (!managedDomain.Status.IsOperating)
				{
					continue;
				}
				IAdmCriteria domainCriteria;
				if (!domainCriteriaIndex.TryGetValue(
					managedDomain.Name, out domainCriteria))
				{
					domainCriteria = requirements.DefaultCriteria;
				}
				foreach (AdmSearchResult searchResult in
					Daldalio.Adaxes.Adsi.Search.DirectorySearcherBuilder.Default(managedDomain)
						.Criteria(criteria.And((Daldalio.Adaxes
							.Directory.Criteria.Criteria)domainCriteria, true))
						.AddPropertiesToLoad(propertiesToFetch)
						.Build())
				{
					searchResults.Add(searchResult);
				}
			}
			return searchResults;
		}
	}
}
