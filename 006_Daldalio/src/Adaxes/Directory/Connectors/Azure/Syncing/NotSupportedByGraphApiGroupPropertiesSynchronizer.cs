/*
 * Keeps owners and the allow-external-senders flag up to date in the backend store for
 * mail-enabled distribution and security groups. A run loads groups from the store and keeps only
 * those that can carry the two properties. It fills a case-insensitive dictionary keyed by Azure
 * id, first from on-premises directory searches and then, for groups still missing, from Exchange
 * Online PowerShell. SynchronizeForPending passes true as isInitialSync, so fetched values are
 * saved whole. SynchronizeForAll passes false, so only differences from the stored values are
 * saved. Owner references become Azure ids through DN or name caches in which null means
 * unresolved, and such owners are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Graph.Beta.Models;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Models;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;

/// <summary>
/// Synchronizes those group properties which are not supported by MS Graph API.
/// They are:
/// Owners, AllowExternalSenders
///
/// Sync algorithm:
/// - At the backend load phase mark the properties as pending - see
/// <see cref="MarkPropertiesAsPendingForSync(IList{Group})"/>
/// - Periodically call <see cref="SynchronizeForPending"/> - to sync pending properties
/// - Occasionally call <see cref="SynchronizeForAll"/> - to sync all objects (to catch
/// unregistered changes)
/// </summary>
internal class NotSupportedByGraphApiGroupPropertiesSynchronizer
{
	/// <summary>
	/// Projection of the fields loaded from the store. MailEnabled feeds the eligibility check, the
	/// OnPremises fields route groups to the on-premises path, and Owners and AllowExternalSenders
	/// are the cached values that AddGroupChanges compares against; a field removed here is left
	/// unset on the loaded groups.
	/// </summary>
	private static readonly System.Linq.Expressions.Expression<Func<Microsoft.Graph.Beta.Models.Group,
			object>>
		requiredProperties =
			_ => new
			{
				_.GroupTypes,
				_.MailEnabled,
				_.OnPremisesSyncEnabled,
				_.OnPremisesDomainName,
				_.OnPremisesSecurityIdentifier,
				_.Owners,
				_.AllowExternalSenders,
				_.DisplayName,
			};

	/// <summary>
	/// The two properties that get marked pending and that the save context writes back.
	/// </summary>
	private static readonly System.Linq.Expressions.Expression<Func<Microsoft.Graph.Beta.Models.Group,
			object>>
		notSupportedProperties = _ => new
		{
			_.AllowExternalSenders,
			_.Owners,
		};

	/// <summary>
	/// Supplies cached groups, pending marks, the GUID-to-Azure-id lookup and the managed domain
	/// used for Exchange Online, and receives the saves.
	/// </summary>
	private readonly AzureADObjectBackendStore store;

	/// <summary>
	/// Filled by saves and by Exchange Online fetch errors; this class only appends to it and never
	/// clears it.
	/// </summary>
	private readonly List<AzureADSyncFailure> failures = new();

	public NotSupportedByGraphApiGroupPropertiesSynchronizer(AzureADObjectBackendStore store)
	{
		this.store = store;
	}

	/// <summary>
	/// Sync errors collected during the last sync operation.
	/// </summary>
	public List<AzureADSyncFailure> Failures => this.failures;

	/// <summary>
	/// Groups with a null Id or that fail CanGroupHaveNotSupportedProperties are not marked; if
	/// none remain, the store is not called at all.
	/// </summary>
	public void MarkPropertiesAsPendingForSync(IList<Group> groups)
	{
		var groupIds = new List<string>(groups.Count);
		foreach (var group in groups)
		{
			if (group.Id == null || !CanGroupHaveNotSupportedProperties(group))
			{
				continue;
			}

			groupIds.Add(group.Id);
		}

		if (groupIds.Count == 0)
		{
			return;
		}

		this.store.MarkPropertiesAsPendingForSync(groupIds, NotSupportedByGraphApiGroupPropertiesSynchronizer.notSupportedProperties);
	}

	public bool SynchronizeForPending(CancellationToken cancellationToken)
	{
		// Restricts the load to groups whose store-side pending markers for owners or external
		// senders are set. Passing true below saves each fetched group whole, since no prior value
		// is compared.
		var query = new GetAzureGroupsParams
		{
			GroupTypes = new[]
			{
				AzureADGroupType.Distribution,
				AzureADGroupType.Security,
			},
			SyncPendingProperties = new[] { "adm-ManagedByList", "allowExternalSenders" },
		};
		var groups = this.store.GetAzureGroups(query, requiredProperties);
		return this.SynchronizeFor(groups, true, cancellationToken);
	}

	/// <summary>
	/// Loads every distribution and security group without a pending filter. Passing false below
	/// makes the run save only real differences.
	/// </summary>
	public bool SynchronizeForAll(CancellationToken cancellationToken)
	{
		var query = new GetAzureGroupsParams
		{
			GroupTypes = new[]
			{
				AzureADGroupType.Distribution,
				AzureADGroupType.Security,
			},
		};
		var groups = this.store.GetAzureGroups(query, requiredProperties);
		return this.SynchronizeFor(groups, false, cancellationToken);
	}

	/// <summary>
	/// Returns true once a save was issued, even if the save reported failures. It returns false
	/// when no group is eligible or nothing changed. OperationCanceledException thrown during
	/// fetching propagates to the caller.
	/// </summary>
	public bool SynchronizeFor(IEnumerable<Group> groups, bool isInitialSync, CancellationToken cancellationToken)
	{
		List<Group> mailEnabledGroups = new();
		foreach (var group in groups)
		{
			if (!NotSupportedByGraphApiGroupPropertiesSynchronizer.CanGroupHaveNotSupportedProperties(group))
			{
				continue;
			}

			mailEnabledGroups.Add(group);
		}

		if (mailEnabledGroups.Count == 0)
		{
			return false;
		}

		List<Group> changes = this.GetPropertiesChanges(mailEnabledGroups, isInitialSync, cancellationToken);
		if (changes.Count == 0)
		{
			return false;
		}

		// Limits the save to notSupportedProperties, so the partial or whole group objects in
		// changes touch only owners and external senders.
		var saveOptions =
			new SaveAzureADObjectContext(NotSupportedByGraphApiGroupPropertiesSynchronizer.notSupportedProperties,
				false, true, cancellationToken);
		if (!isInitialSync)
		{
			// It prevents an unwanted half-sync behavior.
			// If a sync is interrupted due to an error, the next sync resumes with GroupSynchronizer.NextRevision,
			// which is also updated with every object save. Suppose group A is saved here (since we are considered as
			// pending sync), its revision becomes X, and the error is raised. On the next sync, the GroupSynchronizer
			// will continue from revision X and skip some changes that occurred on group B before group A (X < B).
			saveOptions.WhenChangedToSet = DateTime.UtcNow;
		}


		this.store.SaveGroups(changes, saveOptions);
		this.failures.AddRange(saveOptions.GetFailures());

		return true;
	}

	/// <summary>
	/// MailEnabled must be exactly true, so a null value excludes the group, as does any group for
	/// which IsM365Group returns true.
	/// </summary>
	private static bool CanGroupHaveNotSupportedProperties(Group group)
	{
		if (group.IsM365Group())
		{
			return false;
		}

		if (group.MailEnabled != true)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// The order of the two fetches matters: the Exchange Online fetch skips every id the
	/// on-premises fetch already filled, so on-premises values win. The results follow the input
	/// order. A group with no fetched entry is dropped rather than cleared, for example when the
	/// Exchange Online fetch failed.
	/// </summary>
	private List<Group> GetPropertiesChanges(List<Group> groups, bool isInitialSync, CancellationToken cancellationToken)
	{
		var processedGroups = new Dictionary<string, Group>(groups.Count, StringComparer.OrdinalIgnoreCase);
		this.FetchPropertiesFromOnPremise(groups, processedGroups, cancellationToken);
		this.FetchPropertiesFromExchangeOnline(groups, processedGroups, cancellationToken);

		List<Group> results = new(processedGroups.Count);
		foreach (var group in groups)
		{
			if (!processedGroups.TryGetValue(group.Id, out var fetchedGroup))
			{
				continue;
			}

			if (isInitialSync)
			{
				results.Add(fetchedGroup);
			}
			else
			{
				var changes = NotSupportedByGraphApiGroupPropertiesSynchronizer.AddGroupChanges(group, fetchedGroup);
				if (changes != null)
				{
					results.Add(changes);
				}
			}
		}

		return results;
	}

	/// <summary>
	/// Only groups synced from an operating on-premises managed domain, with both a SID and a
	/// domain name, go this way; the rest fall through to Exchange Online. Buckets use a name
	/// comparer, so two ManagedDomain instances with the same name share one search.
	/// </summary>
	private void FetchPropertiesFromOnPremise(
		IList<Group> groups,
		Dictionary<string, Group> processedGroups,
		CancellationToken cancellationToken)
	{
		Dictionary<ManagedDomain, List<Group>> domainGroups = new(ManagedDomainEqualityComparer.ByName);
		foreach (var group in groups)
		{
			if (!group.OnPremisesSyncEnabled.GetValueOrDefault()
				|| string.IsNullOrEmpty(group.OnPremisesSecurityIdentifier)
				|| string.IsNullOrEmpty(group.OnPremisesDomainName)
				|| !ManagedDomainServices.TryGetManagedDomain(group.OnPremisesDomainName, out var domain)
				|| !domain.Status.IsOperating
				|| domain.DirectoryType != DirectoryType.OnPremise)
			{
				continue;
			}

			if (!domainGroups.TryGetValue(domain, out var domainGroupList))
			{
				domainGroupList = new List<Group>();
				domainGroups.Add(domain, domainGroupList);
			}

			domainGroupList.Add(group);
		}

		foreach (var pair in domainGroups)
		{
			cancellationToken.ThrowIfCancellationRequested();
			this.FetchPropertiesNotSupportedByGraphApiFromOnPremise(pair.Key, pair.Value, processedGroups, cancellationToken);
		}
	}

	/// <summary>
	/// Searches by objectSid in batches of at most 1000 OR-ed values. For example, 2500 groups give
	/// offsets 0–999, 1000–1999 and 2000–2499, which is three searches. ownerIdMap lives across
	/// batches, so an owner DN resolved in one batch is not queried again in the next.
	/// </summary>
	private void FetchPropertiesNotSupportedByGraphApiFromOnPremise(
		ManagedDomain managedDomain,
		List<Group> domainGroups,
		Dictionary<string, Group> processedGroups,
		CancellationToken cancellationToken)
	{
		Dictionary<string, string> ownerIdMap = new(DN.StringComparer);
		const int maxBatchSize = 1000;
		for (var beginOffset = 0; beginOffset < domainGroups.Count; beginOffset += maxBatchSize)
		{
			cancellationToken.ThrowIfCancellationRequested();

			var query = new SimpleCriteriaItem
			{
				Property = "objectSid",
				Operator = "eq",
				ValueLogicalOperator = LogicalOperator.Or,
			};
			var endOffset = Math.Min(domainGroups.Count, beginOffset + maxBatchSize);
			// Search results carry only objectSid, so this maps each requested SID back to the
			// Azure id it came from.
			var sidOfGroupId = new Dictionary<Sid, string>(endOffset - beginOffset);
			for (var groupIndex = beginOffset; groupIndex < endOffset; groupIndex++)
			{
				var group = domainGroups[groupIndex];
				if (processedGroups.ContainsKey(group.Id))
				{
					continue;
				}

				// A group whose SID does not parse is not searched here and is left for the
				// Exchange Online fetch.
				if (!Sid.TryParse(group.OnPremisesSecurityIdentifier, out var groupSid))
				{
					continue;
				}

				query.AddValue(groupSid);
				sidOfGroupId[groupSid] = group.Id;
			}

			// Skips the search when every group in the batch was already processed or had an
			// unparsable SID.
			if (query.Values.Count == 0)
			{
				continue;
			}

			var searchResults = DirectorySearcherBuilder.Default(managedDomain)
				.Criteria(new Daldalio.Adaxes.Directory.Criteria.Criteria(query, "group"))
				.PropertiesToLoad(new[] { "objectSid", "managedBy", "msExchCoManagedByLink", "msExchRequireAuthToSendTo" })
				.Build()
				.ToArray();

			cancellationToken.ThrowIfCancellationRequested();
			// Resolve distinguishedName if possible
			ResolveOwnerDNs(managedDomain, searchResults, ownerIdMap);

			foreach (var searchResult in searchResults)
			{
				// Ignores results that lack a SID or whose SID was not requested in this batch.
				var groupSid = searchResult.GetSidValue("objectSid");
				if (groupSid == null || !sidOfGroupId.TryGetValue(groupSid, out var groupId))
				{
					continue;
				}

				if (processedGroups.ContainsKey(groupId))
				{
					continue;
				}

				List<DirectoryObject> owners = new();
				var managedBy = searchResult.GetValue<string>("managedBy");
				// ResolveOwnerDNs has put every managedBy and co-manager DN of these results into
				// ownerIdMap, so a lookup miss or a null value both mean the owner has no synced
				// Azure id and is left out.
				if (managedBy != null && ownerIdMap.TryGetValue(managedBy, out var managedById))
				{
					// If `managedById` is null, owner will be skipped.
					// If it's not null, it will be added on Graph API call.
					if (managedById != null)
					{
						owners.Add(new Group { Id = managedById });
					}
				}

				var coManagedLinks = searchResult.GetValues<string>("msExchCoManagedByLink");
				if (coManagedLinks != null)
				{
					foreach (var link in coManagedLinks)
					{
						if (ownerIdMap.TryGetValue(link, out managedById) && managedById != null)
						{
							owners.Add(new Group { Id = managedById });
						}
					}
				}

				var fetchedGroup = new Group
				{
					Id = groupId,
					AllowExternalSenders = !searchResult.GetValue<bool>("msExchRequireAuthToSendTo"),
					Owners = owners,
				};

				// Add cannot hit a duplicate key because of the ContainsKey check above.
				processedGroups.Add(groupId, fetchedGroup);
			}
		}
	}

	/// <summary>
	/// Resolves owner DNs into Azure `Id` through `objectGuid`.
	/// </summary>
	private void ResolveOwnerDNs(ManagedDomain domain, AdmSearchResult[] searchResults, Dictionary<string, string> map)
	{
		// Collects only DNs not already cached in map, with Guid.Empty as the "not found"
		// placeholder until the forest search fills in a GUID.
		var dnGuidMap = new Dictionary<string, Guid>(DN.StringComparer);

		// It will filter all resolved from the cache
		foreach (var searchResult in searchResults)
		{
			var managedBy = searchResult.GetValue<string>("managedBy");
			if (!string.IsNullOrEmpty(managedBy) && !map.ContainsKey(managedBy))
			{
				dnGuidMap[managedBy] = Guid.Empty;
			}

			var coOwners = searchResult.GetValues<string>("msExchCoManagedByLink");
			if (coOwners != null)
			{
				foreach (var coOwner in coOwners)
				{
					if (!map.ContainsKey(coOwner))
					{
						dnGuidMap[coOwner] = Guid.Empty;
					}
				}
			}
		}

		if (dnGuidMap.Count == 0)
		{
			return;
		}

		// Matches objects whose DN is in the set and which either have no
		// msExchRecipientTypeDetails value or match the given bit mask on it. DNs that fail this
		// clause keep Guid.Empty.
		var query = new Daldalio.Adaxes.Directory.Criteria.Criteria(
			new CompoundCriteriaItem
			{
				LogicalOperator = LogicalOperator.And,
				Items =
				{
					SimpleCriteriaItem.CombineWithOr<string>("distinguishedName", dnGuidMap.Keys),
					new AdvancedCriteriaItem
					{
						LdapFilter = "(|" + FilterBuilder.CreateAttributeDoesNotHaveValueFilter(
							"msExchRecipientTypeDetails"
						)
						+ FilterBuilder.CreateBitOrMatch("msExchRecipientTypeDetails", 448824673487L) + ")",
					},
				},
			},
			"user"
		);

		// Duplicates would be suppressed by a dictionary key
		foreach (var objectResult in InterForestQueries.FindObjectsInForest(domain.Name, query, false, new[] { "objectGuid" }))
		{
			var objectGuid = objectResult.GetObjectGuid();
			if (objectGuid != null)
			{
				// The key is the DN from the result's path, which must match the managedBy or
				// co-manager DN under DN.StringComparer for the entry to be overwritten. Only
				// requested DNs that also pass the recipient-type clause are resolved.
				dnGuidMap[objectResult.AdsPath.DN] = objectGuid.Value;
			}
		}

		// DN -> ObjectGuid is resolved. Look up the Azure ids via ObjectGuid.
		var fieldNameOfId = store.GetSyncedObjectAzureIds(dnGuidMap.Values.Where(id => id != Guid.Empty));

		// Every collected DN is written to map, with null when no GUID was found or the GUID has
		// no synced Azure id. A DN matched in the forest but unknown to the store therefore caches
		// null, and later batches skip it instead of searching again.
		foreach (var pair in dnGuidMap)
		{
			if (pair.Value == Guid.Empty)
			{
				map[pair.Key] = null;
				continue;
			}

			if (!fieldNameOfId.TryGetValue(pair.Value, out var fieldName))
			{
				map[pair.Key] = null;
			}
			else
			{
				map[pair.Key] = fieldName;
			}
		}
	}

	/// <summary>
	/// Fetches only groups the on-premises path did not fill, asking Exchange Online by
	/// ExternalDirectoryObjectId, which is the Azure id. Cancellation is rethrown. Any other
	/// exception records a failure for each group in the input list and returns without adding
	/// entries. The PowerShell session is disposed in every case.
	/// </summary>
	private void FetchPropertiesFromExchangeOnline(
		IList<Group> groups,
		Dictionary<string, Group> groupMap,
		CancellationToken cancellationToken)
	{
		List<string> groupsToFetch = new(groups.Count);

		foreach (var group in groups)
		{
			if (groupMap.ContainsKey(group.Id))
			{
				continue;
			}

			groupsToFetch.Add(group.Id);
		}

		if (groupsToFetch.Count == 0)
		{
			return;
		}

		MailEnabledGroupPropertySet?[] mailEnabledGroups;
		Dictionary<string, string> ownerIdMap;
		// The executor targets the store's managed domain.
		var powerShell = new ExchangePowerShellQueries(ExchangeOnlinePowerShellCommandExecutorFactory.Singleton.CreateExecutor(store.ManagedDomain, false), true);
		try
		{
			cancellationToken.ThrowIfCancellationRequested();
			mailEnabledGroups = powerShell.GetDistributionGroups(
				groupsToFetch,
				ExchangeRecipientIdDescriptor.ExternalDirectoryObjectId,
				cancellationToken);

			cancellationToken.ThrowIfCancellationRequested();
			ownerIdMap = NotSupportedByGraphApiGroupPropertiesSynchronizer.ResolveOwnerNames(mailEnabledGroups, powerShell, cancellationToken);
		}
		catch (OperationCanceledException)
		{
			throw;
		}
		catch (Exception exception)
		{
			foreach (var group in groups)
			{
				failures.Add(new SaveDirectoryObjectFailure(group, exception, null));
			}

			return;
		}
		finally
		{
			powerShell.Dispose();
		}

		// Null results are skipped. The key comes from the result itself, and the indexer
		// overwrites an existing entry instead of throwing.
		foreach (var fetchedGroup in mailEnabledGroups)
		{
			if (fetchedGroup == null)
			{
				continue;
			}

			var fetchedGroupId = fetchedGroup.ExternalDirectoryObjectId;
			if (string.IsNullOrEmpty(fetchedGroupId))
			{
				continue;
			}

			List<DirectoryObject> owners = new();
			if (fetchedGroup.ManagedBy != null)
			{
				foreach (var ownerName in fetchedGroup.ManagedBy)
				{
					if (ownerIdMap.TryGetValue(ownerName, out var ownerId) && ownerId != null)
					{
						owners.Add(new Group { Id = ownerId });
					}
				}
			}

			// AllowExternalSenders is the inverse of RequireSenderAuthenticationEnabled, matching
			// the on-premises mapping.
			var groupBeingUpdated = new Group
			{
				Id = fetchedGroupId,
				Owners = owners,
				AllowExternalSenders = !fetchedGroup.RequireSenderAuthenticationEnabled,
			};

			groupMap[fetchedGroupId] = groupBeingUpdated;
		}
	}

	/// <summary>
	/// Resolves owner names in two rounds: first as users, then only the names still unresolved as
	/// distribution groups. The code reads result i as the answer for name i of the request list.
	/// For example, with owners A and B where only A is a user, the second query asks for B alone.
	/// A name found in neither round stays null and its owner is dropped.
	/// </summary>
	private static Dictionary<string, string> ResolveOwnerNames(
		MailEnabledGroupPropertySet?[] groups,
		ExchangePowerShellQueries queries,
		CancellationToken cancellationToken)
	{
		// map<ownerName, ownerId>
		Dictionary<string, string> ownerIdMap = new(StringComparer.OrdinalIgnoreCase);
		foreach (var fetchedGroup in groups)
		{
			if (fetchedGroup == null || fetchedGroup.ManagedBy.IsNullOrEmpty())
			{
				continue;
			}

			foreach (var ownerName in fetchedGroup.ManagedBy)
			{
				if (!ownerIdMap.ContainsKey(ownerName))
				{
					ownerIdMap.Add(ownerName, null);
				}
			}
		}

		// A list snapshot of the keys gives the index order that pairs each name with its result.
		List<string> notResolved = new(ownerIdMap.Keys);
		if (notResolved.Count == 0)
		{
			return ownerIdMap;
		}

		var users = queries.GetUsers(
			notResolved, ExchangeRecipientIdDescriptor.Name, cancellationToken);
		for (var index = 0; index < notResolved.Count; index++)
		{
			var ownerName = notResolved[index];
			var fetchedUser = users[index];
			if (fetchedUser != null)
			{
				ownerIdMap[ownerName] = fetchedUser.ExternalDirectoryObjectId;
			}
		}

		// Reuses the list for the names still null after the user lookup.
		notResolved.Clear();
		foreach (var pair in ownerIdMap)
		{
			if (pair.Value == null)
			{
				// not resolved
				notResolved.Add(pair.Key);
			}
		}

		if (notResolved.Count == 0)
		{
			return ownerIdMap;
		}

		var mailEnabledGroups = queries.GetDistributionGroups(
			notResolved, ExchangeRecipientIdDescriptor.Name, cancellationToken);
		for (var index = 0; index < notResolved.Count; index++)
		{
			var ownerName = notResolved[index];
			var fetchedGroup = mailEnabledGroups[index];
			if (fetchedGroup != null)
			{
				ownerIdMap[ownerName] = fetchedGroup.ExternalDirectoryObjectId;
			}
		}

		return ownerIdMap;
	}

	/// <summary>
	/// Returns null when nothing differs. Otherwise it builds a group that holds only the Id and
	/// the changed values, with AdditionalData["changes"] naming the changed properties. Because a
	/// bool? comparison treats null and false as different, a cached null against a fetched false
	/// counts as a change. Both fetch paths always set a non-null flag, so a null
	/// allowExternalSenders below means unchanged.
	/// </summary>
	private static Group AddGroupChanges(Group cachedGroup, Group fetchedGroup)
	{
		var hasChanges = false;

		bool? allowExternalSenders = null;
		if (cachedGroup.AllowExternalSenders != fetchedGroup.AllowExternalSenders)
		{
			hasChanges = true;
			allowExternalSenders = fetchedGroup.AllowExternalSenders;
		}

		var referencedObjectsChanges = new ReferencedObjectsChangesBuilder(cachedGroup.Owners, fetchedGroup.Owners);
		hasChanges |= referencedObjectsChanges.HasModifications;

		if (!hasChanges)
		{
			return null;
		}

		// Create a new instance with only modified properties since we can't create a change command for the full object.
		var group = new Group
		{
			Id = cachedGroup.Id,
			AdditionalData = new Dictionary<string, object>(),
		};

		var changes = new List<string>();
		if (allowExternalSenders != null)
		{
			group.AllowExternalSenders = allowExternalSenders;
			changes.Add(AzureADExtensions.ExtractPropertyName<Microsoft.Graph.Beta.Models.Group>(_ => _.AllowExternalSenders));
		}

		if (referencedObjectsChanges.HasModifications)
		{
			var propertyName = AzureADExtensions.ExtractPropertyName<Microsoft.Graph.Beta.Models.Group>(_ => _.Owners);
			changes.Add(propertyName);

			// Owners are sent as a delta list under the property name with an "@delta" suffix
			// rather than as a full collection.
			var deltaPropertyName = $"{propertyName}@delta";
			group.AdditionalData[deltaPropertyName] = referencedObjectsChanges.GetModifications();
		}

		group.AdditionalData["changes"] = changes.ToArray();
		return group;
	}

	/// <summary>
	/// Diffs owner ids case-insensitively. A null fetched list yields no modifications, and an
	/// empty cache turns every fetched id into an addition. For example, cached {a, b} against
	/// fetched {b, c} gives added [c] and removed [a].
	/// </summary>
	private class ReferencedObjectsChangesBuilder
	{
		private readonly List<string> added;

		private readonly List<string> removed;

		public ReferencedObjectsChangesBuilder(IList<DirectoryObject> cached, IList<DirectoryObject> fetched)
		{
			if (fetched == null)
			{
				return;
			}

			if (cached.IsNullOrEmpty())
			{
				if (fetched.Count == 0)
				{
					return;
				}

				this.added = new List<string>();
				foreach (var directoryObject in fetched)
				{
					if (directoryObject.Id != null)
					{
						this.added.Add(directoryObject.Id);
					}
				}

				return;
			}

			var idSet = new HashSet<string>(cached.Count, StringComparer.OrdinalIgnoreCase);
			foreach (var directoryObject in cached)
			{
				if (directoryObject.Id != null)
				{
					idSet.Add(directoryObject.Id);
				}
			}

			foreach (var directoryObject in fetched)
			{
				if (directoryObject.Id != null
					&& !idSet.Remove(directoryObject.Id))
				{
					this.added ??= new List<string>();
					this.added.Add(directoryObject.Id);
				}
			}

			// If any cached ids left in the set, they were removed from the fetched collection.
			if (idSet.Count > 0)
			{
				this.removed = new List<string>(idSet);
			}
		}

		/// <summary>
		/// Either list stays null when it has nothing, and IsNullOrEmpty covers both null and empty
		/// lists.
		/// </summary>
		public bool HasModifications => !this.added.IsNullOrEmpty() || !this.removed.IsNullOrEmpty();

		public AzureADRelationshipValue[] GetModifications()
		{
			// Additions come first, then removals, each removal flagged with an
			// AzureADRemovedInfo. With added [c] and removed [a], the array is [c, a(removed)].
			var modifications = new AzureADRelationshipValue[(this.added?.Count ?? 0) + (this.removed?.Count ?? 0)];
			var index = 0;
			if (this.added != null)
			{
				for (var addedIndex = 0; addedIndex < this.added.Count; addedIndex++)
				{
					modifications[index + addedIndex] = new AzureADRelationshipValue { Id = this.added[addedIndex] };
				}

				index = this.added.Count;
			}

			if (this.removed != null)
			{
				for (var removedIndex = 0; removedIndex < this.removed.Count; removedIndex++)
				{
					modifications[index + removedIndex] = new AzureADRelationshipValue
					{
						Id = this.removed[removedIndex],
						Removed = new AzureADRemovedInfo(),
					};
				}
			}

			return modifications;
		}
	}
}
