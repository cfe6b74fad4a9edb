using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Runtime.InteropServices;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using IADsPtr=System.IntPtr;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
	/// <summary>
	/// Directory connector group operations for cloud directory groups; nested membership is walked
	/// through the 'member' attribute, and manager-rights changes are refused.
	/// </summary>
	internal class AzureADGroupOperations: DirectoryConnectorGroupOperations<AzureADDirectoryConnector>
	{
		public AzureADGroupOperations(AzureADDirectoryConnector connector) : base(connector)
		{
		}

		/// <summary>
		/// Keys are object GUIDs, so each member appears once even when it is reached through
		/// several nested groups.
		/// </summary>
		public override IDictionary<Guid, AdsPath> GetGroupMembers(AdsPath groupPath, bool directOnly, bool includeAdsPath, bool removeSelfFromResult, DirectoryConnectorOperationContext context, CancellationToken cancellationToken)
		{
			GroupMemberListBuilder builder = new GroupMemberListBuilder(this.Connector, groupPath, includeAdsPath, context, cancellationToken);
			builder.Build(directOnly, removeSelfFromResult);

			return builder.Result;
		}

		/// <summary>
		/// Returns only those of the given DNs that are members of the group; duplicates and the
		/// group's own DN are dropped before the search, so they never appear in the result.
		/// </summary>
		public override ICollection<string> FilterByMembership(AdsPath groupPath, ICollection<string> distinguishedNames, bool directOnly, DirectoryConnectorOperationContext context)
		{
			GroupMemberMarker marker = new GroupMemberMarker(groupPath, directOnly, distinguishedNames, context, this.Connector);
			marker.MarkGroupMembers();

			List<string> result = new List<string>();
			foreach (KeyValuePair<string, bool> objectItem in marker.ObjectsMap)
			{
				if (objectItem.Value)
				{
					result.Add(objectItem.Key);
				}
			}
			return result;
		}

		/// <summary>
		/// True when the domain is the group's own domain or one of the on-premises domains synced
		/// into it; the comparison ignores case.
		/// </summary>
		public override bool CanHaveMembersInDomain(AdsPath groupPath, string domainName, DirectoryConnectorOperationContext context)
		{
			ManagedDomain groupDomain = ManagedDomainServices.GetManagedDomainFor(groupPath, false);
			if (StringComparer.OrdinalIgnoreCase.Equals(groupDomain.Name, domainName))
			{
				return true;
			}

			// Only cloud directory domains have synced on-premises domains, so any other domain
			// type can only hold members from its own domain.
			AzureADManagedDomain azureADGroupDomain = groupDomain as AzureADManagedDomain;
			if (azureADGroupDomain == null)
			{
				return false;
			}

			foreach(string onPremiseSyncedDomainName in azureADGroupDomain.GetOnPremiseSyncedDomains())
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(onPremiseSyncedDomainName, domainName))
				{
					return true;
				}
			}

			return false;
		}
		/// <summary>
		/// Refused for cloud directory objects; callers get NotSupportedException rather than a
		/// default value.
		/// </summary>
		public override bool GetManagerCanUpdateMembersViaNativeTools(AdsPath objectPath, DirectoryConnectorOperationContext context)
		{
			throw new NotSupportedException(Resources.DirectoryStrings.OperationNotSupportedAzureAD);
		}

		public override void SetManagerCanUpdateMembershipViaNativeTools(AdsPath objectPath, string oldManagedBy, string newManagedBy, bool value, DirectoryConnectorOperationContext context)
		{
			throw new NotSupportedException(Resources.DirectoryStrings.OperationNotSupportedAzureAD);
		}

		// Returns Azure AD objects that are synced by On Premise AD.
		// The 'DirSyncEnabled' attribute that should normally be used for this purpose is not supported by Microsoft Graph API.
		// So, instead, we get On Premise samAccountNames and Azure AD objectAzureIds from the Backend Store and compare them.
		private static IEnumerable<AdmSearchResult> GetSyncedOnly(DirectorySearcher source, AzureADObjectBackendStore backendStore, CancellationToken cancellationToken)
		{
			// The iterator is consumed lazily, so the search is only disposed when the caller
			// finishes or abandons enumeration.
			using (ISearchResultIterator iter = source.ExecuteSearch())
			{
				while (true)
				{
					cancellationToken.ThrowIfCancellationRequested();

					AdmSearchResult[] results = iter.GetNextPage();
					// An empty page does not mean the end; only IsSearchCompleted ends the loop,
					// otherwise the loop sleeps briefly and polls again.
					if (results.Length == 0)
					{
						if (iter.IsSearchCompleted)
						{
							break;
						}

						// Waiting for results.
						Thread.Sleep(1);
					}

					// GUIDs are looked up in the store one page at a time, so the number of store
					// calls grows with the page count, not with the member count.
					List<Guid> objectGuids = new List<Guid>(results.Length);
					foreach (AdmSearchResult result in results)
					{
						Guid? objectGuid = result.GetObjectGuid();
						if (objectGuid != null)
						{
							objectGuids.Add(objectGuid.Value);
						}
					}

					// guid -> samAccountName
					IDictionary<Guid, string> objectAzureIds = backendStore.GetSyncedObjectAzureIds(objectGuids);

					foreach (AdmSearchResult result in results)
					{
						Guid? objectGuid = result.GetObjectGuid();
						if (objectGuid == null)
						{
							continue;
						}

						// Results whose GUID has no synced entry in the store are dropped, and so
						// are results without a GUID.
						if (!objectAzureIds.ContainsKey(objectGuid.Value))
						{
							continue;
						}

						yield return result;
					}
				}
			}
		}

		/// <summary>
		/// Collects the members of one root group, and of its nested groups unless only direct
		/// members are asked for.
		/// </summary>
		private class GroupMemberListBuilder
		{
			public GroupMemberListBuilder(AzureADDirectoryConnector connector, AdsPath rootGroupPath, bool includeAdsPath, DirectoryConnectorOperationContext context, CancellationToken cancellationToken)
			{
				this.connector = connector;
				this.rootGroupPath = rootGroupPath;
				this.includeAdsPath = includeAdsPath;
				this.context = context;
				this.cancellationToken = cancellationToken;
				// The cast throws if the root group's domain is not a cloud directory domain.
				this.backendStore = new AzureADObjectBackendStore((AzureADManagedDomain)ManagedDomainServices.GetManagedDomainFor(this.rootGroupPath, false));
			}

			public Dictionary<Guid, AdsPath> Result
			{
				get { return this.result; }
			}

			public void Build(bool directOnly, bool removeRootGroupFromResult)
			{
				AdmSearchResult rootGroup = this.connector.GetObject(this.rootGroupPath, GetRequiredAttribute(), false, this.context);
				this.AddGroupMembers(rootGroup, directOnly);

				// The root group can come back as its own nested member through a cycle; it is
				// removed only after the whole walk is done.
				if (removeRootGroupFromResult)
				{
					Guid? objectGuid = rootGroup.GetObjectGuid();
					if (objectGuid != null)
					{
						this.result.Remove(objectGuid.Value);
					}
				}
			}

			/// <summary>
			/// A member already in the result is skipped, so cycles end and a group is expanded at
			/// most once.
			/// </summary>
			private void AddGroupMembers(AdmSearchResult group, bool directOnly)
			{
				IEnumerable<AdmSearchResult> members = this.GetGroupMembers(group);

				List<AdmSearchResult> processGroups = null;
				foreach (AdmSearchResult member in members)
				{
					Guid? objectGuid = member.GetObjectGuid();
					if (objectGuid == null)
					{
						continue;
					}

					// If 'member' is already in the result, we need to skip it to avoid infinite loop
					// (and also not to iterate over the same member twice).
					if (this.result.ContainsKey(objectGuid.Value))
					{
						continue;
					}

					// We have already filtered out non-matched objects.
					this.result.Add(objectGuid.Value, this.includeAdsPath ? member.AdsPath : null);

					if (!directOnly)
					{
						// Remember groups to process recursively. Do it after 'foreach' not to call GetGroupMembers recursively
						// when IEnumerable<AdmSearchResult> from the previous call is not iterated over yet.
						string objectType = member.ObjectType;
						if (StringComparer.OrdinalIgnoreCase.Equals(objectType, "group"))
						{
							if (processGroups == null)
							{
								processGroups = new List<AdmSearchResult>();
							}

							processGroups.Add(member);
						}
					}
				}

				// Nested groups are expanded only after the outer enumeration is done, because
				// GetSyncedOnly holds an open search iterator while it yields.
				if (processGroups != null)
				{
					foreach(AdmSearchResult groupToProcess in processGroups)
					{
						cancellationToken.ThrowIfCancellationRequested();
						// Passing false keeps recursing down the whole tree; directOnly is only
						// honoured at the root level.
						this.AddGroupMembers(groupToProcess, false);
					}
				}
			}

			/// <summary>
			/// Runs a base-scope search over the 'member' attribute of the group, which lists its
			/// members.
			/// </summary>
			private IEnumerable<AdmSearchResult> GetGroupMembers(AdmSearchResult group)
			{
				DirectorySearcher source = DirectorySearcherBuilder.Default(group.AdsPath)
					.Scope(ADS_SCOPEENUM.ADS_SCOPE_BASE)
					.AttributeScope("member")
					.PropertiesToLoad(GetRequiredAttribute())
					.Build();

				// We don't need to filter out synced-only group members, because we search in the ONLY scope.
				if (group.GetValue<int>("adm-DirectoryType") == 2)
				{
					return source;
				}

				return GetSyncedOnly(source, this.backendStore, this.cancellationToken);
			}

			private static string[] GetRequiredAttribute()
			{
				return new string[] { "objectGuid", "objectClass", "adm-DirectoryType" };
			}

			private readonly AzureADDirectoryConnector connector;
			private readonly AdsPath rootGroupPath;
			private readonly bool includeAdsPath;
			private readonly DirectoryConnectorOperationContext context;
			private readonly Dictionary<Guid, AdsPath> result = new Dictionary<Guid, AdsPath>();
			private readonly CancellationToken cancellationToken;
			private readonly AzureADObjectBackendStore backendStore;
		}

		/// <summary>
		/// Marks which of the given DNs are members of a group; each map value turns true when a
		/// match is found and never goes back to false.
		/// </summary>
		private class GroupMemberMarker
		{
			public GroupMemberMarker(AdsPath groupPath, bool directOnly, ICollection<string> objectDNs, DirectoryConnectorOperationContext operationContext, AzureADDirectoryConnector connector)
			{
				this.groupPath = groupPath;
				this.directOnly = directOnly;
				this.operationContext = operationContext;
				this.connector = connector;

				// DN comparison follows the LDAP DN comparer, so keys differing only in form still
				// count as duplicates.
				this.objectsMap = new Dictionary<string, bool>(objectDNs.Count, Adaxes.Ldap.DN.StringComparer);
				this.processedGroup = new HashSet<Guid>();
				foreach (string objectDN in objectDNs)
				{
					// To reduce the search criteria length remove group members and avoid adding the group itself.
					// The loss of the criteria length is ~40% per one object (group or computer or user).
					// For computers and users the criteria length is reduced to 0 after processing the 'member' attribute.
					if (!this.objectsMap.ContainsKey(objectDN) && !Adaxes.Ldap.DN.StringComparer.Equals(this.groupPath.DN, objectDN))
					{
						this.objectsMap.Add(objectDN, false);
					}
				}

				this.backendStore = new AzureADObjectBackendStore((AzureADManagedDomain)ManagedDomainServices.GetManagedDomainFor(this.groupPath, false));
			}

			public Dictionary<string, bool> ObjectsMap
			{
				get { return this.objectsMap; }
			}

			public void MarkGroupMembers()
			{
				// Passing true to GetObject allows a null result, which ends the marking with
				// every entry left false.
				AdmSearchResult group = this.connector.GetObject(this.groupPath, GetSearchRequiredProperties(), true, this.operationContext);
				if (group == null)
				{
					return;
				}

				this.MarkMembers(group);
			}

			private void MarkMembers(AdmSearchResult group)
			{
				Guid? objectGuid = group.GetGuidValue("objectGuid");
				if (objectGuid == null)
				{
					return;
				}
				// The GUID set stops cycles from recursing without end; groups without a GUID are
				// skipped.
				if (!this.processedGroup.Add(objectGuid.Value))
				{
					// We already process this group.
					return;
				}

				if (!StringComparer.OrdinalIgnoreCase.Equals(group.ObjectType, "group"))
				{
					// The object is not group.
					return;
				}

				this.MarkMembersByMemberAttribute(group);
			}

			private void MarkMembersByMemberAttribute(AdmSearchResult group)
			{
				// If not all objects are found and not all member groups are processed.
				IList<string> unmarkedObjects = this.GetUnmarkedObjects();
				// Searching stops once every DN is marked, so the remaining nested groups are not
				// searched.
				if (unmarkedObjects.Count == 0)
				{
					return;
				}

				Criteria.Criteria criteria = new Criteria.Criteria();
				// The group can contain nested groups. All members of nested groups should be included in criteria.
				if (!this.directOnly)
				{
					criteria.AddType("group");
				}
				criteria.AddType(
									"*",
									SimpleCriteriaItem.CombineWithOr("distinguishedName", unmarkedObjects)
								);

				// A group removed during the walk (ERROR_DS_NO_SUCH_OBJECT) ends only its own
				// branch; any other COM error is rethrown.
				try
				{
					DirectorySearcher source= DirectorySearcherBuilder.Default(group.AdsPath)
						.Scope(Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_BASE)
						.AttributeScope("member")
						.PropertiesToLoad(GetSearchRequiredProperties())
						.Criteria(criteria)
						.Build();

					IEnumerable<AdmSearchResult> members;
					// We don't need to filter out synced-only group members, because we search in the ONLY scope.
					if (group.GetValue<int>("adm-DirectoryType") == 2)
					{
						members = source;
					}
					else
					{
						// This search cannot be cancelled, because no token reaches the marker.
						members = GetSyncedOnly(source, this.backendStore, CancellationToken.None);
					}

					List<AdmSearchResult> processGroups = new List<AdmSearchResult>();
					foreach (AdmSearchResult searchResult in members)
					{
						string memberDN = searchResult.AdsPath.DN;
						if (this.objectsMap.ContainsKey(memberDN))
						{
							this.objectsMap[memberDN] = true;
						}

						if (searchResult.Properties.Contains("objectClass"))
						{
							// Remember groups to process recursively. Do it after 'foreach' not to call MarkGroupMembers recursively
							// when IEnumerable<AdmSearchResult> from the previous call is not iterated over yet.
							string objectType = searchResult.ObjectType;
							if (!this.directOnly && StringComparer.OrdinalIgnoreCase.Equals(objectType, "group"))
							{
								processGroups.Add(searchResult);
							}
						}
					}

					foreach(AdmSearchResult groupToProcess in processGroups)
					{
						this.MarkMembers(groupToProcess);
					}
				}
				catch (COMException comExc)
				{
					// ERROR_DS_NO_SUCH_OBJECT
					if (comExc.ErrorCode == ComHresult.FromWin32(8240))
					{
						return;
					}
					throw;
				}
			}

			private IList<string> GetUnmarkedObjects()
			{
				List<string> result = new List<string>();
				foreach(KeyValuePair<string, bool> objectItem in this.objectsMap)
				{
					if (!objectItem.Value)
					{
						result.Add(objectItem.Key);
					}
				}
				return result;
			}

			private static string[] GetSearchRequiredProperties()
			{
				return new string[] { "objectClass", "objectGuid", "adm-DirectoryType" };
			}

			private readonly AdsPath groupPath;
			private readonly bool directOnly;
			private readonly DirectoryConnectorOperationContext operationContext;
			private readonly AzureADDirectoryConnector connector;
			private readonly Dictionary<string, bool> objectsMap;
			private readonly HashSet<Guid> processedGroup;
			private readonly AzureADObjectBackendStore backendStore;
		}
	}
}
