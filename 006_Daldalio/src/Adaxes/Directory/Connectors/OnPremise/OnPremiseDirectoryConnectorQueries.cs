/*
 * Finds on-premise directory objects across managed forests and domains and returns them as search
 * results. Lookups by GUID or criteria go through FindObjectsCore. For each forest with operating
 * domains, it first runs a global catalog subtree search and, when that is skipped or fails,
 * searches each domain's default, configuration and schema naming contexts. Objects found on
 * either path pass through CorrectSearchResultServer, which drops objects outside managed domains
 * and re-points the rest at their replica server. Single-object lookups stop at the first hit,
 * while multi-object searches ask for the server's maximum page size.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise
{
	/// <summary>
	/// Query set bound to an OnPremiseDirectoryConnector, whose BuildSearcher is the source of
	/// every DirectorySearcher built here.
	/// </summary>
	internal class OnPremiseDirectoryConnectorQueries : DirectoryConnectorQueries<OnPremiseDirectoryConnector>
	{
		#region Constructor
		public OnPremiseDirectoryConnectorQueries(OnPremiseDirectoryConnector connector)
			: base(connector)
		{
		}
		#endregion

		#region Query methods

		#region Get object operations
		/// <summary>
		/// Searches every on-premise managed forest for one object by GUID and returns null when
		/// none matches.
		/// </summary>
		public override AdmSearchResult FindObject(Guid objectGuid, params string[] requiredAttributes)
		{
			Criteria.Criteria c = Criteria.Criteria.Create(objectGuid);
			// The GUID binding string is passed as the base DN, so both the global catalog and the
			// per-domain searches are rooted at the object itself rather than at a naming context
			// root.
			String name = "<GUID=" + objectGuid.ToString("D") + ">";
			return FindObject(ManagedDomainServices.GetManagedForests(DirectoryType.OnPremise), c, name, requiredAttributes);
		}

		public override IList<AdmSearchResult> FindObjects(ManagedForest forest,
			Criteria.Criteria criteria, bool oneObjectExpected, string[] requiredAttributes)
		{
			// Find objects in the given forest. 
			return FindObjectsCore(
				new ManagedForest[] { forest },
				criteria,
				null, // This method does not take a base DN. 
				requiredAttributes,
				oneObjectExpected,
				false);
		}

		// convertToDNs
		public override IDictionary<Guid, string> ConvertToDNs(ManagedForest forest, IEnumerable<Guid> objectGuids)
		{
			// A single criteria covers all requested GUIDs, so the whole forest is queried once
			// rather than once per GUID.
			Criteria.Criteria c = Criteria.Criteria.Create(objectGuids, "*");

			AdmSearchResult searchResult;
			// Only objectGuid is loaded, because the DN is read from the result's path, not from
			// an attribute.
			IList<AdmSearchResult> results = FindObjects(
				forest, 
				c, 
				false, 
				new [] { "objectGuid" }
			);

			// GUIDs that were not found have no entry. For example, 3 GUIDs asked for and 2 found
			// give a dictionary of 2.
			var data = new Dictionary<Guid, string>(results.Count);
			for (int i = 0; i < results.Count; i++)
			{
				searchResult = results[i];
				Guid? guid = searchResult.GetObjectGuid();
				// Results without a GUID are skipped. If the same GUID comes back twice, the first
				// result's DN is kept, which avoids the exception Dictionary.Add throws on a
				// duplicate key.
				if (guid != null && !data.ContainsKey(guid.Value))
				{
					data.Add(guid.Value, searchResult.AdsPath.DN);
				}
			}
			return data;
		}

		/// <summary>
		/// Reads one object by GUID from a single named domain with a base-scope search. It returns
		/// null when the domain is unknown, is not operating, or yields no result.
		/// </summary>
		public AdmSearchResult FindObjectInDomain(string domainName, Guid objectGuid, params string[] requiredAttributes)
		{
			ManagedDomain md;
			if (!ManagedDomainServices.TryGetManagedDomain(domainName, out md) || !md.Status.IsOperating)
			{
				return null;
			}

			AdsPath path = new AdsPath(
				"Adaxes",
				domainName,
				objectGuid);

			// Base scope with oneObjectExpected set means no page size is requested and the loop
			// stops after the first result.
			IList<AdmSearchResult> objects = FindObjectsSimple(path, null, ADS_SCOPEENUM.ADS_SCOPE_BASE, true, requiredAttributes);

			if (objects.Count == 0)
			{
				return null;
			}

			return objects[0];
		}

		/// <summary>
		/// Looks up one object by GUID inside one forest, using the global catalog first and then
		/// the domains. It returns null when the forest is unknown or has no operating domains.
		/// </summary>
		public AdmSearchResult FindObjectInForest(string forestName, Guid objectGuid, params string[] requiredAttributes)
		{
			ManagedForest md;
			if (!ManagedDomainServices.TryGetManagedForest(forestName, out md) || !md.HasOperatingDomains)
			{
				return null;
			}

			Criteria.Criteria c = Criteria.Criteria.Create(objectGuid);
			string name = "<GUID=" + objectGuid.ToString("D") + ">";
			return FindObject(new ManagedForest[] { md }, c, name, requiredAttributes);
		}

		/// <summary>
		/// Reads one object by GUID directly from the backend server named by BackendInfo, with the
		/// same base-scope read used by FindObjectInDomain.
		/// </summary>
		public AdmSearchResult FindObjectOnBackend(Guid objectGuid, params string[] requiredAttributes)
		{
			AdsPath path = new AdsPath(
				"Adaxes",
				Backend.BackendInfo.Instance.Server,
				objectGuid);

			IList<AdmSearchResult> objects = FindObjectsSimple(path, null, ADS_SCOPEENUM.ADS_SCOPE_BASE, true, requiredAttributes);

			if (objects.Count == 0)
			{
				return null;
			}

			return objects[0];
		}
		#endregion

		#region FindObjects methods

		/// <summary>
		/// Searches all on-premise managed forests. With skipGC set, the global catalog is bypassed
		/// and each forest is searched through its domains only.
		/// </summary>
		public IList<AdmSearchResult> FindObjects(
			Criteria.Criteria criteria,
			string baseDN,
			string[] requiredAttributes,
			bool skipGC
			)
		{
			return FindObjects(
				ManagedDomainServices.GetManagedForests(DirectoryType.OnPremise),
				criteria,
				baseDN,
				requiredAttributes,
				skipGC);
		}

		public IList<AdmSearchResult> FindObjects(
			string forestName,
			Criteria.Criteria criteria,
			string baseDN,
			string[] requiredAttributes,
			bool skipGC = false
			)
		{
			ManagedForest forest;
			if (ManagedDomainServices.TryGetManagedForest(forestName, out forest))
			{
				return FindObjects(
					new ManagedForest[] { forest },
					criteria,
					baseDN,
					requiredAttributes,
					skipGC);
			}

			// An unknown forest name yields an empty fixed-size array rather than a List, so
			// callers must not add to it.
			return Array.Empty<Daldalio.Adaxes.Adsi.Search.AdmSearchResult>();
		}

		public IList<AdmSearchResult> FindObjects(
			ICollection<ManagedForest> forests,
			Criteria.Criteria criteria,
			string baseDN,
			string[] requiredAttributes,
			bool skipGC = false)
		{
			return FindObjectsCore(
				forests,
				criteria,
				baseDN,
				requiredAttributes,
				false,
				skipGC);
		}

		/// <summary>
		/// Searches objects by their DNs, grouped by the replica server of each object.
		/// </summary>
		public IList<AdmSearchResult> FindObjects(
			ICollection<String> objectDNs, string[] requiredAttributes)
		{
			// DNs are grouped by replica server with case-insensitive keys, so one search is
			// issued per server instead of one per DN.
			Dictionary<string, List<string>> dnsByReplicaServer = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

			foreach (string objectDN in objectDNs)
			{
				DN dn;
				try
				{
					// Malformed DNs are skipped silently, as are DNs for which no replica server
					// name can be derived.
					dn = new DN(objectDN);
				}
				catch (InvalidDNException)
				{
					continue;
				}

				string replicaServerName = AdsiHelper.GetObjectReplicaServerName(dn);
				if (!String.IsNullOrEmpty(replicaServerName))
				{
					List<string> names;
					if (!dnsByReplicaServer.TryGetValue(replicaServerName, out names))
					{
						names = new List<string>();
						dnsByReplicaServer.Add(replicaServerName, names);
					}
					names.Add(objectDN);
				}
			}

			// Capacity is sized for one result per input DN. Results come out grouped by server,
			// not in input order.
			var returnItems = new List<AdmSearchResult>(objectDNs.Count);

			foreach (KeyValuePair<String, List<String>> kvp in dnsByReplicaServer)
			{
				AdsPath basePath = new AdsPath(kvp.Key, String.Empty);

				// For example, DNs a and b on server S1 and c on S2 give two searches: one from
				// the root of S1 for a and b, and one from the root of S2 for c.
				Criteria.Criteria c = Criteria.Criteria.CreateForDNs(kvp.Value, "*");
				DirectorySearcher searcher = Connector.BuildSearcher(null)
					.BaseObjectPath(basePath)
					.Criteria(c)
					.PageSize(AdsiHelper.GetServerMaxPageSize(kvp.Key))
					.AddPropertiesToLoad(DirectoryConnector<OnPremiseDirectoryConnectorQueries, OnPremiseGroupOperations, OnPremiseDomainManager, OnPremiseUserOperations, OnPremiseManagedByOperations, OnPremiseExchangeOperations>.PrepareRequiredAttributes(requiredAttributes))
					.Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
					.Build();

				try
				{
					foreach (AdmSearchResult result in searcher)
					{
						returnItems.Add(result);
					}
				}
				catch (COMException ex)
				{
					// Either of these two error codes abandons only the current server's group and
					// moves to the next. Any other COM error propagates to the caller.
					if (ex.ErrorCode == Daldalio.Adaxes.Interop.ComHresult.FromWin32(8250) ||
						ex.ErrorCode == Daldalio.Adaxes.Interop.ComHresult.FromWin32(8207))
					{
						continue;
					}
					throw;
				}
				
			}

			return returnItems;
		}
		#endregion

		#region Low-level helper methods
		/// <summary>
		/// Runs FindObjectsCore in single-object mode with the global catalog allowed, and returns
		/// the first result or null.
		/// </summary>
		private AdmSearchResult FindObject(
			ICollection<ManagedForest> forests,
			Criteria.Criteria criteria,
			string baseDN,
			string[] requiredAttributes)
		{
			IList<AdmSearchResult> objects = FindObjectsCore(
				forests,
				criteria,
				baseDN,
				requiredAttributes,
				true,
				false);

			if (objects.Count == 0)
			{
				return null;
			}

			return objects[0];
		}

		/// <summary>
		/// Searches either via the global catalog or via the domains of each forest.
		/// </summary>
		private IList<AdmSearchResult> FindObjectsCore(
			ICollection<ManagedForest> forests,
			Criteria.Criteria criteria,
			string baseDN,
			string[] requiredAttributes,
			bool oneObjectExpected,
			bool skipGC)
		{
			// Forests without an operating domain are dropped before any search.
			List<ManagedForest> onPremForests = new List<ManagedForest>(forests.Count);

			foreach (ManagedForest forest in forests)
			{
				if (forest.HasOperatingDomains)
				{
					onPremForests.Add(forest);
				}
			}

			// Return safe list (oneObjectExpected is false).
			var container = oneObjectExpected ?
				new List<AdmSearchResult>(1)
				: new List<AdmSearchResult>();

			// Records forests already searched through their domains, so the fallback pass below
			// does not search them twice.
			var forestNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (ManagedForest forest in onPremForests)
			{
				// On error switches to enumerating domains
				bool success = false;
				if (!skipGC)
				{
					// A false return means the global catalog search failed. Results it added
					// before failing stay in the container.
					success = AddObjectsFromForestViaGC(
						forest,
						criteria,
						baseDN,
						oneObjectExpected,
						requiredAttributes,
						container);
				}

				if (!success)
				{
					// Runs when skipGC is set or the global catalog failed.
					AddObjectsFromForestViaDomains(
						forest,
						criteria,
						baseDN,
						oneObjectExpected,
						requiredAttributes,
						container);
					forestNames.Add(forest.Name);
				}

				// In single-object mode the first forest that yields a hit ends the search, and
				// later forests are never queried.
				if (oneObjectExpected && container.Count != 0)
				{
					return container;
				}
			}

			// At this stage - container is empty and we haven't tried such forests with domains.
			if (container.Count == 0)
			{
				// Second pass, reached only when nothing was found. Forests whose global catalog
				// search succeeded but returned nothing are now searched through their domains.
				// With skipGC set, every forest is already recorded, so this pass does nothing.
				foreach (ManagedForest forest in onPremForests)
				{
					if (!forestNames.Contains(forest.Name))
					{
						AddObjectsFromForestViaDomains(
							forest,
							criteria,
							baseDN,
							oneObjectExpected,
							requiredAttributes,
							container);
						if (oneObjectExpected && container.Count != 0)
						{
							return container;
						}
					}
				}
			}

			return container;
		}

		/// <summary>
		/// Searches one domain under baseDN with the given scope. In single-object mode it returns
		/// as soon as one result arrives. One specific COM error ends the search with what has been
		/// collected so far, and others propagate.
		/// </summary>
		private IList<AdmSearchResult> FindObjects(
			ManagedDomain domain,
			Criteria.Criteria criteria,
			string baseDN,
			ADS_SCOPEENUM scope,
			string[] requiredAttributes,
			bool oneObjectExpected)
		{
			// Return safe list (oneObjectExpected is false).
			DirectorySearcherBuilder builder = Connector.BuildSearcher(null)
				.BaseObjectPath(new AdsPath("Adaxes", domain.Name, baseDN))
				.Criteria(criteria)
				.Scope(scope)
				.AddPropertiesToLoad(DirectoryConnector<OnPremiseDirectoryConnectorQueries, OnPremiseGroupOperations, OnPremiseDomainManager, OnPremiseUserOperations, OnPremiseManagedByOperations, OnPremiseExchangeOperations>.PrepareRequiredAttributes(requiredAttributes));

			// If oneObjectExpected is false the fastest way to navigate through
			// the tree is to use server maximum page size.

			if (!oneObjectExpected)
			{
				builder.PageSize(AdsiHelper.GetServerMaxPageSize(domain.Name));
			}

			var container = oneObjectExpected ?
				new List<AdmSearchResult>(1) : new List<AdmSearchResult>();
			DirectorySearcher searcher = builder.Build();

			try
			{
				foreach (AdmSearchResult sr in searcher)
				{
					container.Add(sr);

					if (oneObjectExpected)
					{
						return container;
					}
				}
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode != Daldalio.Adaxes.Interop.ComHresult.FromWin32(8240))
				{
					throw;
				}
			}

			return container;
		}

		private bool AddObjectsFromForestViaGC(
			ManagedForest forest,
			Criteria.Criteria criteria,
			string baseDN,
			bool oneObjectExpected,
			string[] requiredAttributes,
			List<AdmSearchResult> container)
		{
			// A null base DN becomes empty, so the search is rooted at the top of the global
			// catalog rather than at a naming context.
			if (baseDN == null)
			{
				baseDN = "";
			}

			// The global catalog is reached by appending port 3268 to the forest name. The same
			// server string is used to look up the maximum page size.
			string serverName = forest.Name + ":" + 3268.ToString(CultureInfo.InvariantCulture);

			DirectorySearcherBuilder builder = Connector.BuildSearcher(null)
				.BaseObjectPath(new AdsPath("Adaxes", serverName, baseDN))
				.Criteria(criteria)
				.Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
				.AddPropertiesToLoad(DirectoryConnector<OnPremiseDirectoryConnectorQueries, OnPremiseGroupOperations, OnPremiseDomainManager, OnPremiseUserOperations, OnPremiseManagedByOperations, OnPremiseExchangeOperations>.PrepareRequiredAttributes(requiredAttributes));

			// If oneObjectExpected is false the fastest way to navigate through
			// the tree is to use server maximum page size.

			if (!oneObjectExpected)
			{
				builder.PageSize(AdsiHelper.GetServerMaxPageSize(serverName));
			}

			DirectorySearcher searcher = builder.Build();

			try
			{
				foreach (AdmSearchResult sr in searcher)
				{
					// Skip objects from non-adaxes backends (e.g. that might
					// appear in configured partitions).
					AdmSearchResult correctedSearchResult = CorrectSearchResultServer(sr);

					// Null results are not added and, in single-object mode, do not end the loop.
					if (oneObjectExpected && correctedSearchResult != null)
					{
						container.Add(correctedSearchResult);
						return true;
					}

					if (correctedSearchResult != null)
					{
						container.Add(correctedSearchResult);
					}
				}
				return true;
			}
			catch (COMException ex)
			{
				// This one error code is treated as a successful search, so the caller does not
				// fall back to the domains.
				if (ex.ErrorCode == Daldalio.Adaxes.Interop.ComHresult.FromWin32(8240))
				{
					// If there are no objects that match, we return 
					// empty list.

					return true;
				}

				// Other errors (like unavailable GC) switch to searching via domains.
				return false;
			}
		}

		private void AddObjectsFromForestViaDomains(
			ManagedForest forest,
			Criteria.Criteria criteria,
			string baseDN,
			bool oneObjectExpected,
			string[] requiredAttributes,
			List<AdmSearchResult> container)
		{
			// A given base DN is searched in every operating on-premise domain of the forest.
			// Without one, each domain's default naming context is searched, plus the
			// configuration and schema contexts.
			baseDN = baseDN ?? String.Empty;
			bool rootDseProcessed = false;
			bool schemaProcessed = false;

			foreach (ManagedDomain md in forest.ManagedDomains)
			{
				if (md.Status.IsOperating && md.DirectoryType == DirectoryType.OnPremise)
				{
					// The cast is valid because the condition above admits only on-premise
					// domains.
					OnPremiseManagedDomain domain = (OnPremiseManagedDomain)md;

					try
					{
						string domainName = domain.Name;
						if (!String.IsNullOrEmpty(baseDN))
						{
							AddObjectsFromContainer(new AdsPath(domainName, baseDN), criteria, oneObjectExpected, requiredAttributes, container);

							if (oneObjectExpected && container.Count != 0)
							{
								return;
							}
						}
						else
						{
							// First - default naming context.
							AddObjectsFromContainer(new AdsPath(domainName, domain.DefaultNamingContext), criteria, oneObjectExpected, requiredAttributes, container);

							if (oneObjectExpected && container.Count != 0)
							{
								return;
							}

							// Second - configuration.
							if (!rootDseProcessed)
							{
								// The configuration and schema contexts are searched once per
								// forest, through the first domain whose search of them completes.
								// If it throws, the flag stays false and the next domain retries.
								AddObjectsFromContainer(new AdsPath(domainName, domain.ConfigurationNamingContext), criteria, oneObjectExpected, requiredAttributes, container);
								rootDseProcessed = true;

								if (oneObjectExpected && container.Count != 0)
								{
									return;
								}
							}

							// Third - schema.
							if (!schemaProcessed)
							{
								AddObjectsFromContainer(new AdsPath(domainName, domain.SchemaNamingContext), criteria, oneObjectExpected, requiredAttributes, container);
								schemaProcessed = true;

								if (oneObjectExpected && container.Count != 0)
								{
									return;
								}
							}
						}
					}
					catch (COMException)
					{
						// A COM error abandons the rest of this domain's contexts and moves on to
						// the next domain, so one unreachable domain does not stop the forest
						// search.
						continue;
					}
				}
			}
		}

		/// <summary>
		/// Runs a subtree search under one container and appends the corrected results to the
		/// shared container. It has no error handling of its own, so COM errors reach
		/// AddObjectsFromForestViaDomains.
		/// </summary>
		private void AddObjectsFromContainer(
			AdsPath containerPath,
			Criteria.Criteria criteria,
			bool oneObjectExpected,
			string[] requiredAttributes,
			List<AdmSearchResult> container)
		{
			// Enumerate objects in the container and perform search.
			DirectorySearcherBuilder builder = Connector.BuildSearcher(null)
				.BaseObjectPath(containerPath)
				.Criteria(criteria)
				.Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
				.AddPropertiesToLoad(DirectoryConnector<OnPremiseDirectoryConnectorQueries, OnPremiseGroupOperations, OnPremiseDomainManager, OnPremiseUserOperations, OnPremiseManagedByOperations, OnPremiseExchangeOperations>.PrepareRequiredAttributes(requiredAttributes));

			// If oneObjectExpected is false the fastest way to navigate through
			// the tree is to use server maximum page size.

			if (!oneObjectExpected)
			{
				builder.PageSize(AdsiHelper.GetServerMaxPageSize(containerPath.Server));
			}

			DirectorySearcher searcher = builder.Build();

			foreach (AdmSearchResult sr in searcher)
			{
				AdmSearchResult correctedSearchResult = CorrectSearchResultServer(sr);

				if (oneObjectExpected && correctedSearchResult != null)
				{
					container.Add(correctedSearchResult);
					// Only non-null corrected results count as the single expected hit. Skipped
					// results let the loop continue.
					break;
				}

				if (correctedSearchResult != null)
				{
					container.Add(correctedSearchResult);
				}
			}
		}

		/// <summary>
		/// Searches from an explicit base path with the given scope and criteria, without server
		/// correction or filtering. One COM error code ends the search with what was collected, and
		/// other COM errors propagate.
		/// </summary>
		private IList<AdmSearchResult> FindObjectsSimple(
			AdsPath baseObject, Criteria.Criteria criteria, ADS_SCOPEENUM scope, bool oneObjectExpected,
			params String[] requiredAttributes)
		{
			// Return safe list (oneObjectExpected is false).
			DirectorySearcherBuilder builder = Connector.BuildSearcher(null)
				.BaseObjectPath(baseObject)
				.Criteria(criteria)
				.Scope(scope)
				.AddPropertiesToLoad(DirectoryConnector<OnPremiseDirectoryConnectorQueries, OnPremiseGroupOperations, OnPremiseDomainManager, OnPremiseUserOperations, OnPremiseManagedByOperations, OnPremiseExchangeOperations>.PrepareRequiredAttributes(requiredAttributes));

			// If oneObjectExpected is false the fastest way to navigate through
			// the tree is to use server maximum page size.

			if (!oneObjectExpected)
			{
				builder.PageSize(AdsiHelper.GetServerMaxPageSize(baseObject.Server));
			}

			var container = oneObjectExpected ?
				new List<AdmSearchResult>(1) : new List<AdmSearchResult>();
			DirectorySearcher searcher = builder.Build();

			try
			{
				foreach (AdmSearchResult sr in searcher)
				{
					container.Add(sr);

					if (oneObjectExpected)
					{
						break;
					}
				}
			}
			catch (COMException ex)
			{
				if (ex.ErrorCode != Daldalio.Adaxes.Interop.ComHresult.FromWin32(8240))
				{
					throw;
				}
			}

			return container;
		}

		/// <summary>
		/// Returns the given result if it has objectGuid or non-managed placement.
		/// </summary>
		/// <returns>null if the result has to be skipped.</returns>
		private static AdmSearchResult CorrectSearchResultServer(AdmSearchResult searchResult)
		{
			// The replica server name is derived from the DN alone, independent of which server
			// returned the result.
			string replicaServerName = AdsiHelper.GetObjectReplicaServerName(new DN(searchResult.AdsPath.DN));

			// Objects whose DN maps to no replica server, or to a domain that is not managed, are
			// dropped.
			if (replicaServerName == null || !ManagedDomainServices.IsManagedDomain(replicaServerName))
			{
				return null;
			}

			// If current slot is managed - everything is fine and
			// proceed.
			if (StringComparer.OrdinalIgnoreCase.Equals(replicaServerName, searchResult.AdsPath.Server))
			{
				return searchResult;
			}

			// Otherwise a new result is built that keeps the DN but targets the replica server.
			// Properties are copied one by one into it, so callers bind to the object's own domain
			// rather than to the server that answered.
			var value = new AdmSearchResult(new AdsPath(replicaServerName, searchResult.AdsPath.DN));
			for (int i = 0; i < searchResult.Properties.Count; i++)
				value.Properties.Add(searchResult.Properties[i]);

			return value;
		}
		#endregion
		#endregion
	}
}
