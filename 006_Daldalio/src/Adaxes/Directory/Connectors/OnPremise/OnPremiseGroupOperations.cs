/*
 * Implements group membership operations for on-premises directory groups. These cover expanding a
 * group's members, filtering a list of DNs down to members, deciding whether a group's scope
 * allows members from a domain, switching the manager's right to write membership, and creating an
 * Azure AD counterpart of a group. Member expansion walks the 'member' attribute recursively and
 * also finds objects whose primaryGroupID equals the group's primaryGroupToken. Membership
 * filtering is handed to the nested GroupMemberMarker, which keeps a DN-to-flag map and tries
 * primaryGroupID, attribute-scoped queries, search references and foreign security principal SIDs,
 * expanding each nested group once per GUID. The manager-rights methods read the DACL, add or
 * remove matching object ACEs, and write it back.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Threading;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise
{
	using Utils = Daldalio.Adaxes.Adsi.Utils;

	internal class OnPremiseGroupOperations : DirectoryConnectorGroupOperations<OnPremiseDirectoryConnector>
	{
		#region Constants
		/// <summary>
		/// Initial capacity of the result dictionary in GetGroupMembers; it only presizes the
		/// dictionary and does not limit how many members are returned.
		/// </summary>
		private const int defaultMembersCapacity = 500;
		#endregion

		#region Constructors
		public OnPremiseGroupOperations(OnPremiseDirectoryConnector connector) : base(connector) { }
		#endregion

		#region Public methods
		/// <summary>
		/// Returns members keyed by objectGuid; values are paths only when includeAdsPath is true,
		/// otherwise null. objectClass and primaryGroupToken are loaded because AddGroupMembers
		/// needs them to add members whose primary group is this group.
		/// </summary>
		public override IDictionary<Guid, AdsPath> GetGroupMembers(AdsPath groupPath, Boolean directOnly, Boolean includeAdsPath, Boolean removeSelfFromResult, DirectoryConnectorOperationContext context, CancellationToken cancellationToken)
		{
			Dictionary<Guid, AdsPath> result = new Dictionary<Guid, AdsPath>(defaultMembersCapacity);
			AdmSearchResult group = this.Connector.GetObject(groupPath, new String[] { "objectClass", "objectGuid", "primaryGroupToken" }, false, context);
			AddGroupMembers(result, group, directOnly, includeAdsPath, context, cancellationToken);
			// A group reachable from itself through nested membership is collected as its own
			// member by AddGroupMembers; removeSelfFromResult drops its GUID after the expansion.
			if (removeSelfFromResult)
			{
				Guid? selfGuid = group.GetGuidValue("objectGuid");
				if (selfGuid != null)
					result.Remove(selfGuid.Value);
			}
			return result;
		}

		/// <summary>
		/// Returns the subset of distinguishedNames that GroupMemberMarker marked true. The
		/// marker's constructor already dropped case-insensitive duplicates and the group's own DN,
		/// so each member appears once, spelled as it first appeared in the input.
		/// </summary>
		public override ICollection<String> FilterByMembership(AdsPath groupPath, ICollection<String> distinguishedNames, Boolean directOnly, DirectoryConnectorOperationContext context)
		{
			GroupMemberMarker marker = new GroupMemberMarker(groupPath, directOnly, distinguishedNames, context, this.Connector);
			marker.MarkGroupMembers();
			var objectsMap = marker.ObjectsMap;
			var memberPaths = new List<String>();
			foreach (var item in objectsMap)
			{
				if (item.Value == true)
					memberPaths.Add(item.Key);
			}

			return memberPaths;
		}

		public override Boolean CanHaveMembersInDomain(AdsPath groupPath, String domainName, DirectoryConnectorOperationContext context)
		{
			// Determine group scope and check whether it may have members from the domain.
			AdmSearchResult searchResult = this.Connector.GetObject(groupPath, new String[] { "groupType" }, true, context);

			// Removed group is considered not being able to have members from the domain
			if (searchResult == null)
				return false;

			// groupType is a bit field. The checks below test domain local first, then universal,
			// then global, so a value with more than one scope bit is decided by the first bit
			// that matches.
			ADS_GROUP_TYPE_ENUM groupType = (ADS_GROUP_TYPE_ENUM)searchResult.GetValue<Int32>("groupType");

			// A zero value has no scope bits and is treated as unrestricted.
			if (groupType == 0)
				return true;

			// Domain local group may have members from any domain
			if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) != 0)
				return true;

			// The group's domain comes from its DN; it is compared with the forest's domains for
			// universal groups and with domainName for global groups.
			var groupDomainName = AdsiHelper.GetObjectDomain(new DN(searchResult.AdsPath.DN));
			if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) != 0)
			{
				ManagedDomain managedDomain;
				try
				{
					// A universal group whose domain is not managed or not operating is reported
					// as unable to have members from the domain.
					managedDomain = ManagedDomainServices.GetManagedDomain(groupDomainName);
					if (!managedDomain.Status.IsOperating)
						return false;
				}
				catch (InvalidDomainException)
				{
					return false;
				}

				var managedForest = ManagedDomainServices.GetManagedForest(managedDomain.ForestName);
				// Universal may have members from any domain of the forest
				foreach (var forestDomainName in managedForest.AllDomainNames)
				{
					if (StringComparer.OrdinalIgnoreCase.Equals(domainName, forestDomainName))
						return true;
				}
				return false;
			}

			if ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP) != 0)
				// Global group may have members from its own domain only
				return StringComparer.OrdinalIgnoreCase.Equals(groupDomainName, domainName);

			// A group type with none of the three scope bits set falls through to true.
			return true;
		}
		#endregion

		#region Public methods over OnPremiseDirectoryConnector
		/// <summary>
		/// Returns true only when the DACL holds an ACE of the exact shape
		/// FindDenyWriteMemberAceIndex matches, for the SID of the object named in managedBy. A
		/// missing DACL, an empty managedBy or a manager whose SID cannot be resolved all give
		/// false.
		/// </summary>
		public override Boolean GetManagerCanUpdateMembersViaNativeTools(AdsPath objectPath, DirectoryConnectorOperationContext context)
		{
			RawSecurityDescriptor sd = this.Connector.GetSecurityDescriptorValue(objectPath, SecurityMasks.Dacl, context);
			if (sd == null)
				return false;

			String managedBy = this.Connector.GetPropertyValue<String>(objectPath, "managedBy", context);
			if (String.IsNullOrEmpty(managedBy))
				return false;

			Sid managerSid = GetSidFromDN(managedBy, context);
			if (managerSid == null)
				return false;

			Int32 aceIndex = FindDenyWriteMemberAceIndex(managerSid, sd.DiscretionaryAcl);
			return aceIndex >= 0;
		}

		/// <summary>
		/// Reads the DACL, edits it in memory and writes it back once at the end, so nothing is
		/// written if a SID lookup throws midway. When the manager changes, every matching ACE of
		/// the old manager is removed first. Then the new manager's ACEs are removed when value is
		/// false, or one is appended when value is true and none exists. If both DNs are equal
		/// ignoring case, the old-manager step is skipped so it cannot undo the new one.
		/// </summary>
		public override void SetManagerCanUpdateMembershipViaNativeTools(AdsPath objectPath, String oldManagedBy, String newManagedBy, Boolean value, DirectoryConnectorOperationContext context)
		{
			RawSecurityDescriptor sd = this.Connector.GetSecurityDescriptorValue(objectPath, SecurityMasks.Dacl, context);
			if (sd == null)
				throw new UnwillingToPerformException(AdsiStrings.FailedToGetSecurityDescriptor);

			// Delete old manager's ACE
			if (!String.IsNullOrEmpty(oldManagedBy) && !StringComparer.OrdinalIgnoreCase.Equals(oldManagedBy, newManagedBy))
			{
				Sid managerSid = GetSidFromDN(oldManagedBy, context);
				if (managerSid == null)
					throw CreateUpdateManagerCanUpdateMembershipPropertyException();

				RemoveAllDenyWriteMemberAces(managerSid, sd.DiscretionaryAcl);
			}

			// Add or remove new manager's ACE
			if (!String.IsNullOrEmpty(newManagedBy))
			{
				if (value == false)
				{
					Sid managerSid = GetSidFromDN(newManagedBy, context);
					if (managerSid == null)
						throw CreateUpdateManagerCanUpdateMembershipPropertyException();

					RemoveAllDenyWriteMemberAces(managerSid, sd.DiscretionaryAcl);
				}
				else
				{
					Sid managerSid = GetSidFromDN(newManagedBy, context);
					if (managerSid == null)
						throw CreateUpdateManagerCanUpdateMembershipPropertyException();

					// Check if already has an ACE
					Int32 aceIndex = FindDenyWriteMemberAceIndex(managerSid, sd.DiscretionaryAcl);
					if (aceIndex < 0)
					{
						// Built with the same qualifier, flags, access mask, object type GUID and
						// SID that FindDenyWriteMemberAceIndex checks, so later reads and removals
						// recognise it; changing any of these would make such ACEs invisible to
						// those methods.
						ObjectAce ace = new ObjectAce(AceFlags.None, AceQualifier.AccessAllowed, 32,
							managerSid.SecurityIdentifier, ObjectAceFlags.ObjectAceTypePresent,
							new Guid("bf9679c0-0de6-11d0-a285-00aa003049e2"),
							Guid.Empty, false, null
						);
						// Inserting at index Count appends the ACE after all existing entries.
						sd.DiscretionaryAcl.InsertAce(sd.DiscretionaryAcl.Count, ace);
					}
				}
			}

			this.Connector.SetSecurityDescriptorValue(objectPath, SecurityMasks.Dacl, sd, context);
		}

		/// <summary>
		/// Creates a group in the Azure AD domain from groupInfo, named after the on-premises
		/// group's displayName or cn. It then saves the on-premises SID, domain name and objectGuid
		/// bytes on it and fills missing attributes including membership. It returns without
		/// creating anything when the object's domain is not managed or the object lacks objectSid
		/// or objectGuid.
		/// </summary>
		public void CreateAzureADSyncedGroup(AdsPath objectPath, PreCreateAzureADGroupInfo groupInfo, DirectoryConnectorOperationContext context)
		{
			ManagedDomain managedDomain = ManagedDomainServices.GetManagedDomainFor(objectPath, false);
			if (managedDomain == null)
				return;

			AdmSearchResult obj = this.Connector.GetObject(objectPath, new[] { "mail", "proxyAddresses", "groupType", "displayName", "cn", "objectSid", "objectGuid" }, false, context);
			Sid groupSid = obj.GetSidValue("objectSid");
			if (groupSid == null)
				return;

			Guid? objectGuid = obj.GetGuidValue("objectGuid");
			if (objectGuid == null)
				return;

			List<Adsi.PropertyModification> propertyModifications = new List<Adsi.PropertyModification>();
			propertyModifications.Add(new Adsi.PropertyModification("objectClass", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new Object[] { "group" }));
			propertyModifications.Add(new Adsi.PropertyModification("adm-AzureGroupType", ADSTYPEENUM.ADSTYPE_INTEGER, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new Object[] { (Int32)groupInfo.GroupType }));
			propertyModifications.Add(new Adsi.PropertyModification("mail", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new Object[] { groupInfo.Email }));
			// displayName is preferred; cn is used when displayName is absent, and the chosen
			// value names both the Azure object and its RDN.
			String groupName = obj.GetValue<String>("displayName") ?? obj.GetValue<String>("cn");
			propertyModifications.Add(new Adsi.PropertyModification("name", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new Object[] { groupName }));
			AzureADObjectBackendStore processor = new AzureADObjectBackendStore(groupInfo.AzureDomain);
			// The new object goes under the configured default groups location of the Azure
			// domain, or under its DefaultNamingContext when no location is returned, with an RDN
			// of cn=groupName.
			String parentDN = processor.GetDefaultLocationDN(AzureADDomainWkContainers.GroupsId);
			AdsPath path = new AdsPath(groupInfo.AzureDomain.Name,
				parentDN ?? groupInfo.AzureDomain.DefaultNamingContext
				).CreateChildPath(new Rdn("cn", groupName).ToString());

			CreateDirectoryObjectResult createResult = DirectoryConnectorProvider.Instance.AzureADConnector.CreateObject(path, propertyModifications.AsReadOnly(), context);
			// These values link the Azure object back to the on-premises group; they are saved
			// through the backend store after CreateObject has returned the created path.
			processor.SaveProperties(createResult.Path, new[]
			{
				new Adsi.PropertyModification("onPremisesSecurityIdentifier", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new Object[] { groupSid.ToString() }),
				new Adsi.PropertyModification("onPremisesDomainName", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new Object[] { managedDomain.Name }),
				new Adsi.PropertyModification("adm-AzurePreCreatedFromGuid", ADSTYPEENUM.ADSTYPE_OCTET_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new Object[] { objectGuid.Value.ToByteArray() }),
			});
			// The Azure id is resolved from the created object's DN and used to sync group
			// membership; CancellationToken.None means this step cannot be cancelled.
			var azureId = processor.GetAzureId(createResult.Path.DN, true);
			processor.OnPremiseAttributesSyncer.FillMissingAttributes(new[] { azureId }, SyncOnPremiseAttributesOptions.SyncGroupMembership, CancellationToken.None);
		}
		#endregion

		#region Non-public members
		/// <summary>
		/// Removes all access control entries that allow writing the 'member' attribute for the specified SID.
		/// </summary>
		/// <param name="sid">Owner SID</param>
		/// <param name="dacl">DACL</param>
		private static void RemoveAllDenyWriteMemberAces(Sid sid, RawAcl dacl)
		{
			// After each removal the search starts again from index 0, which avoids index shifts
			// after RemoveAce; with N matching ACEs the DACL is scanned N+1 times.
			Int32 index;
			for (; ; )
			{
				index = FindDenyWriteMemberAceIndex(sid, dacl);
				if (index < 0)
					break;
				dacl.RemoveAce(index);
			}
		}

		/// <summary>
		/// Searches for access control entry that allows writing the 'member' attribute for the specified SID.
		/// </summary>
		/// <param name="sid">Owner SID</param>
		/// <param name="dacl">DACL</param>
		/// <returns>The index of found access control entry in the specified DACL or -1 if not found</returns>
		private static Int32 FindDenyWriteMemberAceIndex(Sid sid, RawAcl dacl)
		{
			// Every condition below must hold exactly: an allow object ACE with no ACE flags,
			// access mask 32, this object type GUID with only ObjectAceTypePresent set, and the
			// given SID. An ACE with extra flags, a combined mask or an inherited-object type is
			// not matched, so it is neither reported nor removed.
			Guid memberAttributeGuid = new Guid("bf9679c0-0de6-11d0-a285-00aa003049e2");

			for (Int32 i = 0; i < dacl.Count; i++)
			{
				ObjectAce ace = dacl[i] as ObjectAce;
				if (ace == null)
					continue;

				if (ace.AceQualifier != AceQualifier.AccessAllowed)
					continue;

				if (ace.AceFlags != AceFlags.None)
					continue;

				if (ace.AccessMask != 32)
					continue;

				if (ace.ObjectAceType != memberAttributeGuid)
					continue;

				if (ace.ObjectAceFlags != ObjectAceFlags.ObjectAceTypePresent)
					continue;

				if (!ace.SecurityIdentifier.Equals(sid.SecurityIdentifier))
					continue;

				return i;
			}
			return -1;
		}

		/// <summary>
		/// Creates exception with message telling 'Manager Can Update Membership' property cannot be updated.
		/// </summary>
		/// <returns>Exception</returns>
		private static UnwillingToPerformException CreateUpdateManagerCanUpdateMembershipPropertyException()
		{
			// The message names the property by the display name of
			// adm-ManagerCanUpdateMembershipViaNativeTools for the group class, formatted with the
			// invariant culture.
			String propertyDisplayName = PropertyNameHelper.GetDisplayName("adm-ManagerCanUpdateMembershipViaNativeTools", "group", Utils.ServiceContext.Instance, null);
			return new UnwillingToPerformException(String.Format(CultureInfo.InvariantCulture, AdsiStrings.FailedToUpdatePropertyValueTemplate, propertyDisplayName));
		}

		/// <summary>
		/// Gets SID of the specified object by its distinguished name.
		/// </summary>
		/// <param name="objectDN">Distinguished name of the object</param>
		/// <returns>SID of the object or null if it cannot be obtained</returns>
		private Sid GetSidFromDN(String objectDN, DirectoryConnectorOperationContext context)
		{
			// The DN is first mapped to a replica server. If none is found, or the object cannot
			// be read or has no objectSid, null is returned and the caller decides whether that is
			// an error.
			String replicaServerName = AdsiHelper.GetObjectReplicaServerName(new DN(objectDN));
			if (replicaServerName == null)
				return null;

			AdsPath objectPath = new AdsPath(replicaServerName, objectDN);
			AdmSearchResult obj = this.Connector.GetObject(objectPath, new String[] { "objectSid" }, true, context);
			if (obj == null)
				return null;

			Sid sid = obj.GetSidValue("objectSid");
			if (sid == null)
				return null;

			return sid;
		}

		/// <summary>
		/// Depth-first expansion: each 'member' value is resolved, added once by objectGuid and,
		/// unless directOnly, expanded in turn. The ContainsKey check before recursion stops
		/// cycles, because an object already in container is never visited again. After the member
		/// attribute, objects whose primaryGroupID equals this group's primaryGroupToken are added
		/// through a separate search.
		/// </summary>
		private void AddGroupMembers(Dictionary<Guid, AdsPath> container, AdmSearchResult group, Boolean directOnly, Boolean returnAdsPath, DirectoryConnectorOperationContext context, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();

			foreach (String memberValue in this.Connector.GetPropertyValues<String>(group.AdsPath, "member", context))
			{
				cancellationToken.ThrowIfCancellationRequested();

				AdmSearchResult member = GetMember(memberValue, context);
				if (member == null)
					continue;
				Guid? guid = member.GetGuidValue("objectGuid");
				if (guid == null)
					continue;

				if (container.ContainsKey(guid.Value))
					continue;
				container.Add(guid.Value, returnAdsPath ? member.AdsPath : null);

				if (directOnly)
					continue;

				// The recursive call is made for every new member, not only groups; inside it the
				// objectClass check keeps non-groups from reaching the primaryGroupID search.
				AddGroupMembers(container, member, directOnly, returnAdsPath, context, cancellationToken);
			}

			Boolean isGroup = false;
			// Only objects whose objectClass values include 'group', in any case, go on to the
			// primaryGroupID search.
			var objectClass = group.GetValues<String>("objectClass");
			if (objectClass != null)
			{
				foreach (String memberClass in objectClass)
				{
					if (StringComparer.OrdinalIgnoreCase.Equals(memberClass, "group"))
					{
						isGroup = true;
						break;
					}
				}
			}
			if (isGroup == false)
				return;

			// The token is read only if it was loaded; GetGroupMembers and GetMember both request
			// primaryGroupToken for this step.
			if (!group.ContainsProperty("primaryGroupToken"))
				return;
			UInt32 primaryGroupToken = (UInt32)group.GetValue<Int32>("primaryGroupToken");
			var serverInfo = OnPremiseServerInfoFactory.GetServerInfo(group.AdsPath.Server);

			// The search runs over the default naming context of the server holding the group, so
			// only objects under that context are found.
			AdsPath baseObjectPath = new AdsPath(group.AdsPath.Server, serverInfo.RootDse.DefaultNamingContext);
			foreach (AdmSearchResult memberSid in this.Connector.BuildSearcher(context).BaseObjectPath(
				baseObjectPath).Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE).PageSize(
				Utils.AdsiHelper.GetServerMaxPageSize(serverInfo)).Criteria(
				Criteria.Criteria.Create("primaryGroupID", new UInt32[] { primaryGroupToken }, "*")).
				PropertiesToLoad(new[] { "objectGuid" }).Build())
			{
				Guid? memberGuid = memberSid.GetGuidValue("objectGuid");
				if (memberGuid == null)
					continue;

				if (container.ContainsKey(memberGuid.Value))
					continue;

				AdsPath memberPath = null;
				if (returnAdsPath)
					memberPath = memberSid.AdsPath;
				container.Add(memberGuid.Value, memberPath);
			}
		}

		/// <summary>
		/// Resolves a member DN to a search result carrying the properties AddGroupMembers needs. A
		/// foreignSecurityPrincipal is replaced by the object its SID identifies, looked up across
		/// forests, so the real member's GUID is collected instead of the placeholder. If that
		/// lookup finds nothing the member is skipped; an FSP without objectSid is returned as it
		/// is.
		/// </summary>
		private AdmSearchResult GetMember(String memberValue, DirectoryConnectorOperationContext context)
		{
			String server = AdsiHelper.GetObjectReplicaServerName(new DN(memberValue));
			// A member whose DN maps to no replica server is skipped by the caller.
			if (String.IsNullOrEmpty(server))
				return null;
			var properties = new[] { "objectGuid", "objectClass", "objectSid", "primaryGroupToken" };
			AdsPath path = new AdsPath(server, memberValue);

			AdmSearchResult member = this.Connector.GetObject(path, properties, true, context);
			if (member == null)
				return null;

			if (!StringComparer.OrdinalIgnoreCase.Equals(member.ObjectType, "foreignSecurityPrincipal"))
				return member;

			Sid memberSid = member.GetSidValue("objectSid");
			if (memberSid == null)
				return member;

			return InterForestQueries.GetObjectBySid(memberSid, properties, DirectoryTypes.OnPremise, false, true);
		}
		#endregion

		/// <summary>
		/// Marks which of the specified objects are members of the specified group.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Marking means that the entry of the object in the objects map is set to true.
		/// </para>
		/// </remarks>
		private class GroupMemberMarker
		{
			private readonly AdsPath groupPath;
			private readonly Boolean directOnly;
			private readonly DirectoryConnectorOperationContext operationContext;
			private readonly OnPremiseDirectoryConnector connector;
			/// <summary>
			/// Maps each candidate DN, compared ignoring case, to whether it has been found to be a
			/// member; entries start false and are only ever set to true.
			/// </summary>
			private readonly Dictionary<String, Boolean> objectsMap;
			/// <summary>
			/// GUIDs of objects already passed to MarkMembers; each is added before any work, so
			/// every group is expanded at most once, which ends recursion on nested-group cycles.
			/// </summary>
			private readonly HashSet<Guid> processedGroup;

			/// <summary>
			/// Duplicate DNs and the group's own DN are left out of the map, so a group is never
			/// reported as a member of itself.
			/// </summary>
			public GroupMemberMarker(AdsPath groupPath, Boolean directOnly, ICollection<String> objectDNs, DirectoryConnectorOperationContext operationContext, OnPremiseDirectoryConnector connector)
			{
				this.groupPath = groupPath;
				this.directOnly = directOnly;
				this.operationContext = operationContext;
				this.connector = connector;
				objectsMap = new Dictionary<String, Boolean>(objectDNs.Count, StringComparer.InvariantCultureIgnoreCase);
				processedGroup = new HashSet<Guid>();
				foreach (var str in objectDNs)
				{
					if (objectsMap.ContainsKey(str))
						continue;

					if (StringComparer.InvariantCultureIgnoreCase.Equals(this.groupPath.DN, str))
						continue;

					objectsMap.Add(str, false);
				}
			}

			public Dictionary<String, Boolean> ObjectsMap
			{
				get { return objectsMap; }
			}

			public void MarkGroupMembers()
			{
				// If the group cannot be read, every entry stays false.
				AdmSearchResult group = this.connector.GetObject(this.groupPath, GetSearchRequiredProperties(), true, this.operationContext);
				if (group == null)
					return;

				MarkMembers(group);
			}

			/// <summary>
			/// The GUID is recorded before the class check, so non-group objects are remembered too
			/// and skipped on repeat. The primaryGroupID pass runs first, and each pass queries
			/// only DNs still unmarked, so later and more expensive passes shrink as entries are
			/// marked.
			/// </summary>
			private void MarkMembers(AdmSearchResult group)
			{
				Guid? groupGuid = group.GetGuidValue("objectGuid");
				if (groupGuid == null)
					return;
				if (!processedGroup.Add(groupGuid.Value))
					return;

				if (!StringComparer.OrdinalIgnoreCase.Equals(group.ObjectType, "group"))
					return;

				MarkMembersByPrimaryGroupId(group);

				MarkMembersByMemberAttribute(group);
			}

			/// <summary>
			/// One subtree search of the group's default naming context finds the unmarked DNs
			/// whose primaryGroupID equals the group's token. For example, with token 1105 and
			/// unmarked DNs A and B, the criteria are primaryGroupID = 1105 AND (DN = A OR DN = B).
			/// </summary>
			private void MarkMembersByPrimaryGroupId(AdmSearchResult group)
			{
				var unmarkedObjects = GetUnmarkedObjects();
				if (unmarkedObjects.Count == 0)
					return;

				Int32? primaryGroupToken = group.GetValue<Int32?>("primaryGroupToken");
				if (primaryGroupToken == null)
					return;

				NtdsServerInfo server = OnPremiseServerInfoFactory.GetServerInfo(group.AdsPath.Server);
				AdsPath baseObjectPath = new AdsPath(group.AdsPath.Server, server.RootDse.DefaultNamingContext ?? String.Empty);

				// Build criteria
				CompoundCriteriaItem dnDisjunctionCriteria = new CompoundCriteriaItem()
				{
					LogicalOperator = Daldalio.Adaxes.Directory.Criteria.LogicalOperator.And,
					Items =
					{
						new SimpleCriteriaItem { Property = "primaryGroupID", Operator = "eq", Values = { primaryGroupToken } },
						new SimpleCriteriaItem { Property = "distinguishedName", Operator = "eq", ValueLogicalOperator = Daldalio.Adaxes.Directory.Criteria.LogicalOperator.Or }.AddValues(unmarkedObjects)
					}
				};
				Daldalio.Adaxes.Directory.Criteria.Criteria criteria = new Daldalio.Adaxes.Directory.Criteria.Criteria().AddType("*", dnDisjunctionCriteria);

				// Search marked objects
				foreach (var marked in this.connector.BuildSearcher(this.operationContext).
					BaseObjectPath(baseObjectPath).
					Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE).
					DoNotLoadProperties().
					Criteria(criteria).
					Build())
				{
					// Results not in the map are ignored; a returned DN must match a map key
					// ignoring case.
					if (this.objectsMap.ContainsKey(marked.AdsPath.DN))
						this.objectsMap[marked.AdsPath.DN] = true;
				}

			}

			/// <summary>
			/// Tries three ways in order. When the group's domain is not managed, an
			/// attribute-scoped query runs against the group's own path. Otherwise the same query
			/// runs against a Global Catalog copy of the group. If no GC is found or a server-down
			/// error occurs, MarkMembersByMemberAttributeNoGC is used; other COM errors propagate.
			/// </summary>
			private void MarkMembersByMemberAttribute(AdmSearchResult group)
			{
				var unmarkedObjects = GetUnmarkedObjects();
				if (unmarkedObjects.Count == 0)
					return;

				ManagedDomain groupDomain = ManagedDomainServices.GetManagedDomainFor(group.AdsPath, true);
				if (groupDomain == null)
				{
					MarkMembersByMemberAttribute(group.AdsPath, unmarkedObjects);
					return;
				}

				try
				{
					AdsPath groupPathInGC = GetGroupPathInGC(group.AdsPath, groupDomain);
					if (groupPathInGC != null)
					{
						MarkMembersByMemberAttribute(groupPathInGC, unmarkedObjects);
						return;
					}
				}
				catch (COMException ex) when (OnPremiseDirectoryConnector.IsServerDownException(ex))
				{
					// Ignore
				}

				MarkMembersByMemberAttributeNoGC(group, groupDomain, unmarkedObjects);
			}

			/// <summary>
			/// Gets path of the specified group in the Global Catalog of its forest, if exists.
			/// </summary>
			/// <param name="path">Path to the object</param>
			/// <param name="domain">The domain of the object</param>
			/// <returns>Path with GC server name or null</returns>
			private AdsPath GetGroupPathInGC(AdsPath path, ManagedDomain domain)
			{
				// First tries the domain name with port 3268, and accepts it only if the server
				// that answers reports exactly the same domain name.
				String gcPath = String.Format("{0}:{1}", domain.Name, 3268);
				NtdsServerInfo gcServerInfo = OnPremiseServerInfoFactory.GetServerInfo(new NtdsDirectoryIdentifier(gcPath));
				if (domain.Name.Equals(gcServerInfo.DomainName))
				{
					// The found directory server is GC
					return new AdsPath(gcPath, path.Path);
				}

				// Otherwise asks a domain controller of the domain whether it is GC-ready and, if
				// so, uses its DNS host name with port 3268.
				NtdsServerInfo domainServerInfo = OnPremiseServerInfoFactory.GetServerInfo(new NtdsDirectoryIdentifier(domain.Name));
				if (domainServerInfo.RootDse.IsGlobalCatalogReady == true)
				{
					gcPath = String.Format("{0}:{1}", domainServerInfo.RootDse.DnsHostname, 3268);
					return new AdsPath(gcPath, path.Path);
				}

				// null sends the caller to the path that does not use a GC.
				return null;
			}

			/// <summary>
			/// Works from the group's own 'member' values. Candidates listed there are marked
			/// directly, and candidates outside the group's forest or without a resolvable domain
			/// are checked with an attribute-scoped query on the group. The rest are treated as
			/// remote. Unless directOnly, the remote ones are queried the same way, and any still
			/// unmarked are looked for by expanding member groups that live in other operating
			/// managed domains.
			/// </summary>
			private void MarkMembersByMemberAttributeNoGC(AdmSearchResult group, ManagedDomain groupDomain, IList<String> unmarkedObjects)
			{
				String[] groupMembers = connector.GetPropertyValues<String>(group.AdsPath, "member", operationContext);
				if (groupMembers.Length == 0)
					return;

				IList<String> remoteObjects = null;
				List<String> objectsHasWrongPath = null;

				// Candidates are matched against member values with DN.StringComparer rather than
				// plain string equality.
				HashSet<String> groupMemberDns = new HashSet<String>(groupMembers, DN.StringComparer);
				HashSet<String> groupDomainNames = new HashSet<String>(ManagedDomainServices.GetManagedForest(groupDomain.ForestName).AllDomainNames, StringComparer.OrdinalIgnoreCase);
				foreach (var marked in unmarkedObjects)
				{
					if (groupMemberDns.Contains(marked))
					{
						objectsMap[marked] = true;
						continue;
					}

					try
					{
						String markedDomain = AdsiHelper.GetObjectDomain(new DN(marked));
						if (String.IsNullOrEmpty(markedDomain) || groupDomainNames.Contains(markedDomain) == false)
						{
							if (objectsHasWrongPath == null)
								objectsHasWrongPath = new List<String>();
							objectsHasWrongPath.Add(marked);
							continue;
						}
					}
					catch (InvalidDNException) { }
					
					if (remoteObjects == null)
						remoteObjects = new List<String>();
					remoteObjects.Add(marked);
				}

				if (objectsHasWrongPath != null)
					MarkMembersByMemberAttribute(group.AdsPath, objectsHasWrongPath);

				if (directOnly || remoteObjects == null)
					return;

				// Remove objects contained in individual members of the group from the remoteObjects
				MarkMembersByMemberAttribute(group.AdsPath, remoteObjects);
				// Filters again against the current map, since the query above may have marked
				// some; DNs missing from the map count as unmarked.
				remoteObjects = GetUnmarkedObjects(remoteObjects);
				if (remoteObjects.Count == 0)
					return;

				foreach (var memberDn in groupMembers)
				{
					try
					{
						String domainName = AdsiHelper.GetObjectDomain(new DN(memberDn));
						if (String.IsNullOrEmpty(domainName))
							continue;

						// Skip objects in the specified domain, they are already marked
						if (StringComparer.OrdinalIgnoreCase.Equals(domainName, groupDomain.Name))
							continue;

						ManagedDomain managedDomain;
						if (!ManagedDomainServices.TryGetManagedDomain(domainName, out managedDomain) || managedDomain.Status.IsOperating == false)
							continue;
						AdsPath memberPath = new AdsPath(domainName, memberDn);

						// Any failure here, including a member that cannot be read, is swallowed
						// by the catch below, so one bad member does not stop the loop.
						AdmSearchResult member = connector.GetObject(memberPath, GetSearchRequiredProperties(), true, operationContext);
						String memberClass = member.ObjectType;
						if (!StringComparer.OrdinalIgnoreCase.Equals(memberClass, "group"))
							continue;

						// MarkMembers checks processedGroup, so a group reached a second time is
						// skipped.
						MarkMembers(member);
					}
					catch (Exception)
					{
						// The group may be not in the remote domain, if the member is not in the managed forest, or we have no permission to read the DN
					}
				}
			}

			/// <summary>
			/// Runs an attribute-scoped query over the group's 'member' values, selecting
			/// foreignSecurityPrincipal objects, group objects when nested groups count, and any
			/// object whose DN is an unmarked candidate. Each returned DN in the map is marked. FSP
			/// SIDs and nested groups are collected and processed after the loop, after the search
			/// references.
			/// </summary>
			private void MarkMembersByMemberAttribute(AdsPath groupPath, IList<String> unmarkedObjects)
			{
				// Build criteria
				Daldalio.Adaxes.Directory.Criteria.Criteria criteria = new Daldalio.Adaxes.Directory.Criteria.Criteria();
				criteria.AddType("foreignSecurityPrincipal");
				if (!this.directOnly)
					criteria.AddType("group");
				criteria.AddType("*", new SimpleCriteriaItem { Property = "distinguishedName", Operator = "eq", ValueLogicalOperator = Daldalio.Adaxes.Directory.Criteria.LogicalOperator.Or }.AddValues(unmarkedObjects));

				// Create builder
				var members = this.connector.BuildSearcher(this.operationContext).
					BaseObjectPath(groupPath).
					AttributeScope("member").
					PageSize(Adsi.Utils.AdsiHelper.GetServerMaxPageSize(groupPath.Server)).
					PropertiesToLoad(GetSearchRequiredProperties()).
					Criteria(criteria).
					Build();

				var iterator = members.ExecuteSearch();
				try
				{
					List<Sid> userSidsForProcessing = new List<Sid>();
					List<AdmSearchResult> groupsResultsForProcessing = new List<AdmSearchResult>();

					// MoveNext can return false before the search has finished, so the loop polls
					// with a 1 ms sleep until IsSearchCompleted; stopping at the first false would
					// lose later results.
					for (; ; )
					{
						if (!iterator.MoveNext())
						{
							if (iterator.IsSearchCompleted)
								break;
							Thread.Sleep(1);
							continue;
						}

						AdmSearchResult member = iterator.Current;

						String memberDn = member.AdsPath.DN;
						if (this.objectsMap.ContainsKey(memberDn))
							this.objectsMap[memberDn] = true;

						// Entries without a loaded objectClass are only marked, not examined
						// further.
						if (!member.Properties.Contains("objectClass"))
							continue;

						String objectClass = member.ObjectType;

						if (StringComparer.OrdinalIgnoreCase.Equals(objectClass, "foreignSecurityPrincipal"))
						{
							// Mark member by SID
							Sid memberSid = member.GetSidValue("objectSid");
							if (memberSid != null)
								userSidsForProcessing.Add(memberSid);

							continue;
						}

						if (this.directOnly)
							continue;

						if (StringComparer.OrdinalIgnoreCase.Equals(objectClass, "group"))
							groupsResultsForProcessing.Add(member);
					}

					// Process search references
					MarkMembersBySearchReferences(iterator.SearchReferences);

					// Nested work runs after the loop has drained the iterator, so recursive
					// searches do not start while the loop is still reading it.
					if (this.directOnly)
					{
						MarkDirectMembersByFspSids(userSidsForProcessing);
					}
					else
					{
						MarkAllMembersByFspSids(userSidsForProcessing);

						foreach (AdmSearchResult groupResult in groupsResultsForProcessing)
							MarkMembers(groupResult);
					}
				}
				catch (COMException ex)
				{
					// If the specified object is not found - skip proceeding of the error
					if (ex.ErrorCode == ComHresult.FromWin32(8240))
						return;
					// The other exceptions are to be processed in the main code
					throw;
				}
				finally
				{
					((IDisposable)iterator).Dispose();
				}
			}

			/// <summary>
			/// For direct membership an FSP's SID is matched against the candidates themselves.
			/// Each on-premises managed domain holding an unmarked candidate is searched for
			/// objects whose objectSid is one of the SIDs and whose DN is an unmarked candidate.
			/// Nested groups are not followed here.
			/// </summary>
			private void MarkDirectMembersByFspSids(IList<Sid> sids)
			{
				if (sids.Count == 0)
					return;

				var unmarkedObjectsDNs = new List<String>();
				HashSet<String> domains = new HashSet<String>(StringComparer.OrdinalIgnoreCase);
				foreach (var item in objectsMap)
				{
					Boolean marked = item.Value;
					if (marked)
						continue;
					String dn = item.Key;

					unmarkedObjectsDNs.Add(dn);

					// An empty DN stays in the DN list but cannot add a domain.
					if (dn.Length == 0)
						continue;

					String domain = AdsiHelper.GetObjectDomain(new DN(dn));
					if (String.IsNullOrEmpty(domain))
						continue;

					ManagedDomain md;
					if (ManagedDomainServices.TryGetManagedDomain(domain, out md) && md.DirectoryType == DirectoryType.OnPremise)
						domains.Add(domain);
				}
				// No search runs when nothing is unmarked or no candidate is in an on-premises
				// managed domain.
				if (unmarkedObjectsDNs.Count == 0 || domains.Count == 0)
					return;

				// Build criteria
				CompoundCriteriaItem memberCriteria = new CompoundCriteriaItem()
				{
					LogicalOperator = Daldalio.Adaxes.Directory.Criteria.LogicalOperator.And,
					Items =
					{
						new SimpleCriteriaItem { Property = "objectSid", Operator = "eq", ValueLogicalOperator = Daldalio.Adaxes.Directory.Criteria.LogicalOperator.Or }.AddValues(sids),
						new SimpleCriteriaItem { Property = "distinguishedName", Operator = "eq", ValueLogicalOperator = Daldalio.Adaxes.Directory.Criteria.LogicalOperator.Or }.AddValues(unmarkedObjectsDNs)
					}
				};

				var memberCriteriaTier = new Daldalio.Adaxes.Directory.Criteria.Criteria().AddType("*", memberCriteria);

				foreach (var domain in domains)
				{
					NtdsServerInfo server = OnPremiseServerInfoFactory.GetServerInfo(domain);

					AdsPath domainPath = new AdsPath(domain, server.RootDse.DefaultNamingContext ?? String.Empty);
					// The number of results per domain is capped by a size limit equal to that
					// server's maximum page size.
					foreach (var member in this.connector.BuildSearcher(this.operationContext).
						BaseObjectPath(domainPath).
						Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE).
						SizeLimit(Daldalio.Adaxes.Adsi.Utils.AdsiHelper.GetServerMaxPageSize(domain)).
						DoNotLoadProperties().
						Criteria(memberCriteriaTier).
						Build())
					{
						String dn = member.AdsPath.DN;
						if (this.objectsMap.ContainsKey(dn))
							this.objectsMap[dn] = true;
					}
				}
			}

			/// <summary>
			/// Each FSP SID is resolved across forests to the real object. That object is marked if
			/// it is a candidate and, when it is a group, expanded through MarkMembers. Whether
			/// anything is unmarked is checked only once, before the loop.
			/// </summary>
			private void MarkAllMembersByFspSids(IList<Sid> sids)
			{
				if (sids.Count == 0)
					return;
				if (!ContainUnmarkedObjects())
					return;

				foreach (Sid sid in sids)
				{
					AdmSearchResult member = InterForestQueries.GetObjectBySid(sid, GetSearchRequiredProperties(), DirectoryTypes.OnPremise, false, true);
					if (member == null)
						continue;

					if (this.objectsMap.ContainsKey(member.AdsPath.DN))
						this.objectsMap[member.AdsPath.DN] = true;

					if (!StringComparer.OrdinalIgnoreCase.Equals(member.ObjectType, "group"))
						continue;

					MarkMembers(member);
				}
			}

			/// <summary>
			/// Search references from the attribute-scoped query point at members held on other
			/// servers. Each referenced DN is marked if it is a candidate, and its server is
			/// collected. Unless directOnly, each operating managed server is then searched for its
			/// referenced objects of class group, which are expanded.
			/// </summary>
			private void MarkMembersBySearchReferences(ICollection<ICollection<Uri>> searchRefs)
			{
				if (searchRefs.Count == 0)
					return;
				if (!ContainUnmarkedObjects())
					return;

				HashSet<String> servers = new HashSet<String>(StringComparer.OrdinalIgnoreCase);
				List<ICollection<Uri>> searchReferencesToProcess = new List<ICollection<Uri>>(searchRefs.Count);
				foreach (var searchReference in searchRefs)
				{
					// Mark referenced objects and collect their servers
					foreach (Uri uri in searchReference)
					{
						String dn = ConvertLdapUriAbsolutePathToDN(uri.AbsolutePath);
						if (this.objectsMap.ContainsKey(dn))
							this.objectsMap[dn] = true;

						// uri.Authority is the host part of the LDAP URL, with a port if one is
						// given; it is later looked up as a managed domain name.
						servers.Add(uri.Authority);
					}

					// Store search references for further processing
					searchReferencesToProcess.Add(searchReference);
				}

				// Update membership for direct members
				if (this.directOnly)
					return;

				// Update membership for indirect members
				foreach (var server in servers)
				{
					ManagedDomain domainInfo;
					// Search is performed only in the managed domains
					if (!ManagedDomainServices.TryGetManagedDomain(server, out domainInfo) || domainInfo.Status.IsOperating == false)
						continue;

					// Build criteria
					Daldalio.Adaxes.Directory.Criteria.Criteria c = CreateCriteriaForSearchReferences(searchReferencesToProcess, server);
					if (c == null)
						continue;

					NtdsServerInfo server2 = OnPremiseServerInfoFactory.GetServerInfo(server);
					AdsPath basePath = new AdsPath(server, server2.RootDse.DefaultNamingContext);

					var searcher = this.connector.BuildSearcher(this.operationContext).
						BaseObjectPath(basePath).
						Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE).
						PageSize(Daldalio.Adaxes.Adsi.Utils.AdsiHelper.GetServerMaxPageSize(server2)).
						PropertiesToLoad(GetSearchRequiredProperties()).
						Criteria(c).
						Build();

					try
					{
						List<AdmSearchResult> batch = new List<AdmSearchResult>();
						// Results are buffered so the searcher is fully read before references are
						// pruned and nested MarkMembers calls start new searches.
						foreach (AdmSearchResult member in searcher)
						{
							batch.Add(member);
						}

						// References served by this server are dropped so later servers do not
						// search for them again.
						RemoveProcessedSearchReferences(searchReferencesToProcess, server);

						foreach (AdmSearchResult member in batch)
						{
							// Objects found through a referral are marked only when they are
							// already in the map.
							if (this.objectsMap.ContainsKey(member.AdsPath.DN))
								this.objectsMap[member.AdsPath.DN] = true;
							// MarkMembers skips non-groups and objects already processed.
							MarkMembers(member);
						}
					}
					catch (COMException ex)
					{
						// If the server is down or unavailable - skip proceeding of the error
						if (ex.ErrorCode == ComHresult.FromWin32(8250) || ex.ErrorCode == ComHresult.FromWin32(8207))
							continue;
						// The other exceptions are to be processed in the main code
						throw;
					}
				}
			}

			/// <summary>
			/// Builds a fresh list of DNs still false before each pass, so the pass queries only
			/// what remains.
			/// </summary>
			private IList<String> GetUnmarkedObjects()
			{
				List<String> dns = new List<String>();
				foreach (var objext in objectsMap)
				{
					if (objext.Value == true)
						continue;
					dns.Add(objext.Key);
				}
				return dns;
			}

			/// <summary>
			/// Unlike the overload above, this keeps to the caller's subset and counts DNs absent
			/// from the map as unmarked; it returns an empty array rather than null when all are
			/// marked.
			/// </summary>
			private IList<String> GetUnmarkedObjects(ICollection<String> objectDNs)
			{
				List<String> dns = null;
				foreach (var objectDN in objectDNs)
				{
					Boolean marked;
					if (!objectsMap.TryGetValue(objectDN, out marked) || !marked)
					{
						if (dns == null)
							dns = new List<String>();
						dns.Add(objectDN);
					}

				}
				return dns ?? (IList<String>)Array.Empty<String>();
			}

			private Boolean ContainUnmarkedObjects()
			{
				foreach (var item in this.objectsMap)
				{
					if (item.Value == false)
						return true;
				}
				return false;
			}

			private static Daldalio.Adaxes.Directory.Criteria.Criteria CreateCriteriaForSearchReferences(List<ICollection<Uri>> references, String server)
			{
				var dns = new List<String>();
				foreach (var uris in references)
				{
					foreach (Uri uri in uris)
					{
						if (StringComparer.OrdinalIgnoreCase.Equals(uri.Authority, server))
						{
							String dn = ConvertLdapUriAbsolutePathToDN(uri.AbsolutePath);
							dns.Add(dn);
							break;
						}
					}
				}
				if (dns.Count == 0)
					return null;

				return Daldalio.Adaxes.Directory.Criteria.Criteria.CreateForDNs(dns, "group");
			}

			/// <summary>
			/// A reference is removed if any of its URIs names the server, the same test
			/// CreateCriteriaForSearchReferences uses. Entries are set to null during the loop and
			/// removed afterwards, which keeps indexes stable while iterating.
			/// </summary>
			private static void RemoveProcessedSearchReferences(List<ICollection<Uri>> references, String server)
			{
				for (Int32 i = 0; i < references.Count; i++)
				{
					foreach (Uri uri in references[i])
					{
						if (StringComparer.OrdinalIgnoreCase.Equals(uri.Authority, server))
						{
							references[i] = null;
							break;
						}
					}
				}
				references.RemoveAll(PredicateRemoveNullSearchReference);
			}

			private static Boolean PredicateRemoveNullSearchReference(ICollection<Uri> item)
			{
				return item == null;
			}

			private static String ConvertLdapUriAbsolutePathToDN(String uriAbsolutePath)
			{
				// The absolute path of an LDAP URL is '/' followed by the escaped DN; unescaping
				// and dropping the first character gives the DN, so '/CN=G%20One,DC=x' becomes
				// 'CN=G One,DC=x'.
				return Uri.UnescapeDataString(uriAbsolutePath).Substring(1);
			}

			/// <summary>
			/// A new array is built on each call. objectClass, objectGuid and primaryGroupToken are
			/// what MarkMembers and the primaryGroupID pass read, and objectSid is read for foreign
			/// security principals.
			/// </summary>
			private static String[] GetSearchRequiredProperties()
			{
				return new[]
				{
					"objectClass",
					"objectGuid",
					"primaryGroupToken",
					"objectSid",
					"groupType"
				};
			}
		}
	}
}
