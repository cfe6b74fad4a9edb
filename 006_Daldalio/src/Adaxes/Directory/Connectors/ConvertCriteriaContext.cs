/*
 * Answers the directory lookups needed while converting search criteria: GUIDs to DNs, parent
 * groups, group members, sync partners, owning domains, and Azure AD copies of on-premises
 * objects. Three caches (GUID to DN, DN to parent group GUIDs, DN to sync partner DN) are obtained
 * from the shared data given to the constructor, so contexts built with the same shared data reuse
 * each other's answers. Lookups for objects that cannot be bound or whose domain cannot be
 * resolved end in an empty result or null rather than an exception, and the parent-group and
 * sync-partner caches store those empty answers too. Subclasses supply the directory type and
 * property reading.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.ExtendingObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using AdmSearchResult = Daldalio.Adaxes.Adsi.Search.AdmSearchResult;
using IDirectoryGroupMembershipQueries = Daldalio.Adaxes.Adsi.IDirectoryGroupMembershipQueries;
using IDirectoryGroupMemberQueries = Daldalio.Adaxes.Adsi.IDirectoryGroupMemberQueries;

namespace Daldalio.Adaxes.Directory.Connectors
{
	internal abstract class ConvertCriteriaContext
	{
		public abstract DirectoryType DirectoryType { get; }

		/// <summary>
		/// Keys under which the three caches are stored in the shared data; contexts sharing that
		/// data find each other's caches through these exact keys.
		/// </summary>
		private static class SharedDataKeys
		{
			public static readonly SearchResultSourceSharedDataKey ObjectGuid2DnCache = new("ConvertCriteriaContext.ObjectGuid2DnCache");
			public static readonly SearchResultSourceSharedDataKey Object2ParentGroupsCache = new("ConvertCriteriaContext.Object2ParentGroupsCache");
			public static readonly SearchResultSourceSharedDataKey SyncPartnerDNCache = new("ConvertCriteriaContext.SyncPartnerDNCache");
		}


		private readonly string searchBaseDN;
		private TimeZoneInfo timeZone;
		private bool searchInTombstone;
		private readonly ConcurrentDictionary<Guid, string> objectGuid2DnCache;
		/// <summary>
		/// Keyed with the DN comparer, so DN strings that this comparer treats as equal share one
		/// cache entry.
		/// </summary>
		private readonly ConcurrentDictionary<string, Guid[]> object2ParentGroupsCache;
		private readonly ConcurrentDictionary<string, string> syncPartnerDNCache;


		protected ConvertCriteriaContext(string searchBaseDN, SearchResultSourceSharedData? sharedData)
		{
			// Dates are interpreted in the local machine's zone until a caller assigns TimeZone.
			this.timeZone = TimeZoneInfo.Local;
			this.searchBaseDN = searchBaseDN;
			this.objectGuid2DnCache = SearchResultSourceSharedData.SetSafe<ConcurrentDictionary<Guid, string>>(sharedData, SharedDataKeys.ObjectGuid2DnCache, () => new());
			this.object2ParentGroupsCache = SearchResultSourceSharedData.SetSafe<ConcurrentDictionary<string, Guid[]>>(sharedData, SharedDataKeys.Object2ParentGroupsCache, () => new(Adaxes.Ldap.DN.StringComparer));
			this.syncPartnerDNCache = SearchResultSourceSharedData.SetSafe<ConcurrentDictionary<string, string>>(sharedData, SharedDataKeys.SyncPartnerDNCache, () => new(Adaxes.Ldap.DN.StringComparer));
		}

		public string SearchBaseDN => searchBaseDN;

		public TimeZoneInfo TimeZone
		{
			get => timeZone;
			set => timeZone = value;
		}

		public abstract T[] GetPropertyValues<T>(AdsPath path, string property);

		public virtual bool SearchInTombstone
		{
			get => this.searchInTombstone;
			set => this.searchInTombstone = value;
		}

		public virtual IExtendingObjectFetcher ExtendingObjectFetcher
		{
			get => Daldalio.Adaxes.Directory.ExtendingObjects.ExtendingObjectFetcher.Instance;
		}

		public virtual DateTime GetNowUtc()
		{
			return DateTime.UtcNow;
		}

		public virtual Guid[] GetParentGroups(string objectDN)
		{
			// A cached empty array means an earlier lookup failed to bind the object; it is
			// returned without binding again.
			if (this.object2ParentGroupsCache.TryGetValue(objectDN, out Guid[] groups))
			{
				return groups;
			}


			try
			{
				groups = ((IDirectoryGroupMembershipQueries) AdmObjectBinder.BindToObject(new AdsPath(null, objectDN), null, false)).GetParentGroupGuids(false);
			}
			catch (InvalidDNException)
			{
				//object is not existing.
				groups = Array.Empty<Guid>();
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				//object is not existing.
				groups = Array.Empty<Guid>();
			}

			// TryAdd keeps whichever entry another thread stored first, but this call still
			// returns its own freshly computed array.
			this.object2ParentGroupsCache.TryAdd(objectDN, groups);
			return groups;
		}

		/// <summary>
		/// Not cached, unlike parent groups. Returns the GUID keys of the member map; an object
		/// that binds but is not a group yields an empty collection.
		/// </summary>
		public virtual ICollection<Guid> GetGroupMembers(string groupDN)
		{
			try
			{
				var query = AdmObjectBinder.BindToObject(new AdsPath(null, groupDN), null, false) as IDirectoryGroupMemberQueries;
				if (query is null)
				{
					return Array.Empty<Guid>();
				}

				return query.GetMembers(false, false, true, CancellationToken.None).Keys;
			}
			catch (InvalidDNException)
			{
				//object is not existing.
				return Array.Empty<Guid>();
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				//object is not existing.
				return Array.Empty<Guid>();
			}
		}

		public virtual AdmSearchResult? FindObject(string objectDN, string[]? requiredAttributes)
		{
			if (String.IsNullOrEmpty(objectDN))
			{
				return null;
			}

			string domain;
			// Any failure while resolving the domain, including a malformed DN, is reported as
			// null.
			try
			{
				domain = AdsiHelper.GetObjectDomain(new AdsPath(null, objectDN));
			}
			catch (Exception)
			{
				return null;
			}

			// The lookup goes to the connector registered for the object's domain, using a path
			// qualified with that domain.
			return DirectoryConnectorProvider.Instance.GetConnector(domain).GetObject(new AdsPath(domain, objectDN), requiredAttributes, true, new DirectoryConnectorOperationContext());
		}

		public string? GetSyncPartnerDN(string objectDN)
		{
			if (String.IsNullOrEmpty(objectDN))
			{
				return null;
			}

			if (this.syncPartnerDNCache.TryGetValue(objectDN, out string? syncPartnerDN))
			{
				return syncPartnerDN;
			}


			string domain;
			try
			{
				domain = AdsiHelper.GetObjectDomain(new AdsPath(null, objectDN));
			}
			catch (Exception)
			{
				return null;
			}

			// An empty domain returns null without caching, so the object is resolved again on the
			// next call.
			if (String.IsNullOrEmpty(domain))
			{
				return null;
			}

			try
			{
				// A missing sync partner gives null, and that null is cached below like a found
				// DN.
				syncPartnerDN = AdmObjectBinder.BindToObject(new AdsPath(domain, objectDN)).GetSyncPartner(false)?.ObjectInfo.Path.DN;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				//object is not existing.
				syncPartnerDN = null;
			}

			this.syncPartnerDNCache.TryAdd(objectDN, syncPartnerDN);
			return syncPartnerDN;
		}

		/// <summary>
		/// Guids found in the cache are answered directly; the rest go into one OR-joined equality
		/// criterion and a single inter-forest search. Guids that match nothing are absent from the
		/// result and are not cached, so they are searched again next time.
		/// </summary>
		public IDictionary<Guid, string> ConvertToDNs(ICollection<Guid> objectGuids)
		{
			var dict = new Dictionary<Guid, string>(objectGuids.Count);


			// For example, with three GUIDs of which one is cached, this criterion ends up holding
			// the other two values.
			var criteriaItem = new SimpleCriteriaItem { Property = "objectGuid", Operator = "eq", ValueLogicalOperator = LogicalOperator.Or };

			foreach (var guid in objectGuids)
			{
				if (this.objectGuid2DnCache.TryGetValue(guid, out var cachedDn))
				{
					dict[guid] = cachedDn;
				}
				else
				{
					criteriaItem.AddValue(guid);
				}
			}


			//nothing to find.
			if (criteriaItem.Values.Count == 0)
			{
				return dict;
			}


			var criteria = new Daldalio.Adaxes.Directory.Criteria.Criteria();
			criteria.AddType("*", criteriaItem);

			const string attrObjectGuid = "objectGuid";
			var sResults = InterForestQueries.FindObjects(criteria, false, new string[] { attrObjectGuid });
			foreach (AdmSearchResult sResult in sResults)
			{
				var objectGuid = sResult.GetObjectGuid();
				if (objectGuid != null)
				{
					// The indexer overwrites any entry another caller stored for the same GUID
					// meanwhile.
					this.objectGuid2DnCache[objectGuid.Value] = sResult.AdsPath.DN;
					dict[objectGuid.Value] = sResult.AdsPath.DN;
				}
			}

			return dict;
		}

		public Daldalio.Adaxes.Directory.Configuration.ManagedDomain? GetCurrentDomain()
		{
			Adaxes.Ldap.DN searchBase;
			// SearchBaseDN need not be a DN; if parsing fails, the object it names is looked up to
			// obtain its real DN.
			try
			{
				searchBase = new(this.SearchBaseDN);
			}
			catch (Adaxes.Ldap.InvalidDNException)
			{
				// search base is not a DN -> find object to retrieve it's DN
				AdmSearchResult? objectResult = this.FindObject(this.SearchBaseDN, null);
				if (objectResult == null)
				{
					return null;
				}
				searchBase = new (objectResult.AdsPath.DN);
			}

			// Unlike GetObjectDomain below, exceptions from resolving the domain are not caught
			// here and reach the caller.
			string domainName = AdsiHelper.GetObjectDomain(searchBase);
			if (String.IsNullOrEmpty(domainName))
			{
				return null;
			}

			ManagedDomain? foundDomain;
			if (!ManagedDomainServices.TryGetManagedDomain(domainName, out foundDomain))
			{
				return null;
			}

			return foundDomain;
		}


		/// <summary>
		/// Resolves the domain name from the DN and maps it to a managed domain; any failure along
		/// the way gives null.
		/// </summary>
		public virtual ManagedDomain? GetObjectDomain(string objectDN)
		{
			string domainName;
			try
			{
				domainName = AdsiHelper.GetObjectDomain(new AdsPath(null, objectDN));
			}
			catch (Exception)
			{
				return null;
			}

			if (String.IsNullOrEmpty(domainName))
			{
				return null;
			}

			ManagedDomain? foundDomain;
			if (!ManagedDomainServices.TryGetManagedDomain(domainName, out foundDomain))
			{
				return null;
			}

			return foundDomain;
		}


		/// <summary>
		/// Finds Azure AD objects whose onPremisesObjectGuid matches a key of the map, searching
		/// only Azure AD domains that list the key's on-premises domain among the domains to hide
		/// synced objects from.
		/// </summary>
		public IList<AdmSearchResult> GetAzureADHiddenSyncedObjects(IDictionary<Guid, string>objectGuid2DnMap, string[]? requiredAttributes)
		{
			// If no Azure AD domain has a hide list, nothing can match and no DN is resolved.
			AzureADManagedDomain[] azureADDomains = ManagedDomainServices.GetManagedDomains(DirectoryType.AzureAD).Select(domain => (AzureADManagedDomain)domain).Where(domain => domain.DomainsToHideSyncedObjectsFrom.Count > 0).ToArray();
			if (azureADDomains.Length == 0)
			{
				return Array.Empty<AdmSearchResult>();
			}


			var sResults = new List<AdmSearchResult>();

			// Every map entry's DN is resolved to its managed domain; domains are compared by
			// name, so one search per source domain is built.
			var groups = objectGuid2DnMap.GroupBy(pair => GetObjectDomain(pair.Value), ManagedDomainEqualityComparer.ByName);


			foreach (var domainedObjects in groups)
			{
				if (domainedObjects.Key is null || domainedObjects.Key.DirectoryType == DirectoryType.AzureAD)
				{//Directory domains cannot be synced with azure as objects in azure cannot have on-premises syncProperties, therefore there must not be such objects.
					continue;
				}

				var criteriaItem = new SimpleCriteriaItem { Property = "onPremisesObjectGuid", Operator = "eq", ValueLogicalOperator = LogicalOperator.Or };

				foreach (var pair in domainedObjects)
				{

					criteriaItem.AddValue(pair.Key);
				}

				//nothing to find
				if (criteriaItem.Values.Count == 0)
				{
					continue;
				}


				var criteria = new Daldalio.Adaxes.Directory.Criteria.Criteria();
				criteria.AddType("*", criteriaItem);

				foreach (var domain in azureADDomains)
				{
					if (!domain.DomainsToHideSyncedObjectsFrom.Contains(domainedObjects.Key.Name))
					{
						continue;
					}

					// Each search starts at the Azure AD domain's default naming context and uses
					// a source factory that makes all synced objects visible, so the hidden copies
					// can be returned.
					var searcher = DirectorySearcherBuilder.Default(new AdsPath(domain.Name, domain.DefaultNamingContext))
									.Criteria(criteria)
									.AddPropertiesToLoad(requiredAttributes ?? new string[] { "1.1" })
									.SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible(domain))
									.Build();
								
					sResults.AddRange(searcher);					
				}
			}


			return sResults;
		}
	}
}
