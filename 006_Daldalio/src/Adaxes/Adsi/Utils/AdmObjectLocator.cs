/*
 * Resolves ADSI bind paths to directory search results, either one path at a time through Locate
 * or as a batch through LocateMany. Locate dispatches on the path type, and most branches end in
 * FetchEntry, a base-scope search that retries as a tombstone search for objects under a Deleted
 * Objects container. The singleton instance owns a GUID-to-server cache. Both the single GUID
 * lookup and the batch strategy read and update that cache, so a server found by one is reused by
 * the other. A batch first searches each known server once for all of its GUID, SID and DN keys,
 * then searches without a server, and finally falls back to Locate for the remaining path types.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;
using DN = Daldalio.Adaxes.Ldap.DN;
using DNWithBinary = Daldalio.Adaxes.Ldap.DNWithBinary;

namespace Daldalio.Adaxes.Adsi.Utils
{
	/// <summary>
	/// Reached through Instance, so every caller shares the one objectGuidLocations cache held by
	/// the singleton.
	/// </summary>
	internal class AdmObjectLocator
	{
		private static readonly AdmObjectLocator instance = new AdmObjectLocator();

		public static AdmObjectLocator Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Dispatches on PathType. A NamespaceRoot path always throws no-such-object, and an
		/// unlisted path type throws NotImplementedException. Failures surface as exceptions,
		/// unlike LocateMany, which leaves unresolved entries null.
		/// </summary>
		public Search.AdmSearchResult Locate(AdsPath bindPath, ClientContext clientContext = null, bool pipelined = false, params string[] requestedAttributes)
		{
			switch (bindPath.PathType)
			{
				case AdsPathType.DN:
					return LocateByDN(bindPath, clientContext, pipelined, requestedAttributes);
				case AdsPathType.Guid:
					return LocateByGuid(bindPath, clientContext, pipelined, requestedAttributes);
				case AdsPathType.RootDse:
					return LocateRootDse(bindPath, clientContext, pipelined, requestedAttributes);
				case AdsPathType.ServerRoot:
					return LocateServerRoot(bindPath, clientContext, pipelined, requestedAttributes);
				case AdsPathType.NamespaceRoot:
					throw new NoSuchObjectExceptionBuilder(bindPath).CreateException();
				case AdsPathType.Sid:
					return LocateBySid(bindPath, clientContext, pipelined, requestedAttributes);
				case AdsPathType.WellKnownGuid:
					return LocateByWellKnownGuid(bindPath, clientContext, pipelined, requestedAttributes);
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Returns an array with the same length and order as bindPaths. Equal paths, including DNs
		/// that normalize to the same text, share one result, and any path that could not be
		/// resolved gives null instead of an exception.
		/// </summary>
		public Search.AdmSearchResult[] LocateMany(IReadOnlyList<AdsPath> bindPaths, ClientContext clientContext, bool pipelined, string[] requestedAttributes)
		{
			var strategy = new BulkObjectLocateByPathStrategy(this, bindPaths, clientContext, pipelined, requestedAttributes);
			// ResolveAll must run before GetResult; otherwise every slot is still the null
			// placeholder set by the constructor.
			strategy.ResolveAll();
			var results = new Search.AdmSearchResult[bindPaths.Count];
			for (int i = 0; i < bindPaths.Count; i++)
			{
				results[i] = strategy.GetResult(bindPaths[i]);
			}
			return results;
		}

		/// <summary>
		/// A DN without a server is bound to the replica server that GetDefaultAdsPathForDN picks
		/// for it. The DN serves as both the lookup key and the path.
		/// </summary>
		private static Search.AdmSearchResult LocateByDN(AdsPath bindPath, ClientContext clientContext, bool pipelined, string[] requestedAttributes)
		{
			if (bindPath.Server == null)
			{
				return FetchEntry(GetDefaultAdsPathForDN(bindPath.DN, bindPath.DN), clientContext, pipelined, requestedAttributes);
			}
			return FetchEntry(bindPath, clientContext, pipelined, requestedAttributes);
		}

		/// <summary>
		/// Tries the sources in order: the explicit server, then the cached server for the GUID,
		/// then an inter-forest lookup. If the result is still no-such-object, a
		/// configuration-container search by command or task ID is the last resort. Only the
		/// explicit-server and cached-server routes skip the inter-forest query.
		/// </summary>
		private Search.AdmSearchResult LocateByGuid(AdsPath bindPath, ClientContext clientContext, bool pipelined, string[] requestedAttributes)
		{
			string containerServer = bindPath.Server;
			try
			{
				if (containerServer == null)
				{
					// The cache is consulted only when no server was given. An explicit server is
					// never stored in or cleared from the cache here.
					containerServer = objectGuidLocations.GetServer(bindPath.Guid);
					if (containerServer != null)
					{
						try
						{
							return FetchEntry(new AdsPath(bindPath.Namespace, containerServer, bindPath.Path), clientContext, pipelined, requestedAttributes);
						}
						catch (COMException e) when (IsServerDownException(e) || e.ErrorCode == ComHresult.FromWin32(8240 /*ERROR_DS_NO_SUCH_OBJECT*/))
						{
							// Fall back to the code below if the cached server is down or no longer holds the object.
							containerServer = null;
							objectGuidLocations.SetServer(bindPath.Guid, null);
						}
					}
				}
				if (containerServer == null)
				{
					// The server reported by the inter-forest query is cached, so the next Locate
					// or batch call for the same GUID skips the query.
					containerServer = InterForestQueries.GetObjectByGuid(bindPath.Guid, null, DirectoryTypes.All, true, false).AdsPath.Server;
					objectGuidLocations.SetServer(bindPath.Guid, containerServer);
				}
				return FetchEntry(new AdsPath(bindPath.Namespace, containerServer, bindPath.Path), clientContext, pipelined, requestedAttributes);
			}
			catch (COMException e) when (e.ErrorCode == ComHresult.FromWin32(8240 /*ERROR_DS_NO_SUCH_OBJECT*/))
			{
				// Interforest cannot query into non-managed domains.
				// If the server given explicitly is not the local one, probably the inter-forest query was more to blame.
				// If the server was not specified, it also could be a non-managed domain.
				// The search code path is to be run if:
				// 1) the server was not specified, or
				// 2) the specified server is the local server.
				if (containerServer == null || StringComparer.OrdinalIgnoreCase.Equals(containerServer, BackendInfo.Instance.Server))
				{
					// Perform a last-resort search by querying the adm-CustomCommandID and adm-ScheduledTaskID attributes.
					var criteria = new Criteria()
						.AddType("adm-CustomCommand", SimpleCriteriaItem.CreateEqual("adm-CustomCommandID", bindPath.Guid))
						.AddType("adm-ScheduledTask", SimpleCriteriaItem.CreateEqual("adm-ScheduledTaskID", bindPath.Guid));

					// The search is rooted at the configuration container and loads only the
					// requested attributes. Its result replaces the exception only when exactly
					// one object matches.
					var results = Search.DirectorySearcherBuilder.Default(clientContext, pipelined, BackendInfo.Instance.ConfigurationContainerPath)
						.Criteria(criteria)
						.PropertiesToLoad(requestedAttributes.IsNullOrEmpty() ? new string[] { "1.1" } : requestedAttributes)
						.Build()
						.ToArray();

					if (results.Length == 1)
						return results[0];
				}
				// With zero or several matches, or a non-local explicit server, the original
				// no-such-object exception is rethrown unchanged.
				throw;
			}
		}

		/// <summary>
		/// A RootDSE path without a server falls back to the backend server, and the bind path's
		/// namespace is kept.
		/// </summary>
		private static Search.AdmSearchResult LocateRootDse(AdsPath bindPath, ClientContext clientContext, bool pipelined, string[] requestedAttributes)
		{
			string server = bindPath.Server ?? BackendInfo.Instance.Server;
			return FetchEntry(new AdsPath(bindPath.Namespace, server, "RootDSE"), clientContext, pipelined, requestedAttributes);
		}

		/// <summary>
		/// Binds to the server's default naming context. A server that reports none, for example
		/// one serving only RootDSE, is answered with its RootDSE entry instead.
		/// </summary>
		private static Search.AdmSearchResult LocateServerRoot(AdsPath bindPath, ClientContext clientContext, bool pipelined, string[] requestedAttributes)
		{
			IDirectoryRootDse rootDse = ServerInfoFactory.GetServerInfo(bindPath.Server).RootDse;
			if (rootDse.DefaultNamingContext == null)
			{
				return LocateRootDse(new AdsPath("Adaxes", bindPath.Server, "RootDSE"), clientContext, pipelined, requestedAttributes);
			}
			return FetchEntry(new AdsPath("Adaxes", bindPath.Server, rootDse.DefaultNamingContext), clientContext, pipelined, requestedAttributes);
		}

		/// <summary>
		/// Without an explicit server, the inter-forest SID lookup supplies the server. The object
		/// is then fetched from that server by a "&lt;SID=hex&gt;" path built from the SID's binary
		/// form.
		/// </summary>
		private static Search.AdmSearchResult LocateBySid(AdsPath bindPath, ClientContext clientContext, bool pipelined, string[] requestedAttributes)
		{
			string server;
			if (bindPath.Server == null)
			{
				server = InterForestQueries.GetObjectBySid(bindPath.Sid, null, DirectoryTypes.All, true, false).AdsPath.Server;
			}
			else
			{
				server = bindPath.Server;
			}
			Sid admSid = bindPath.Sid;
			// The buffer is sized exactly to BinaryLength, so GetBinaryForm fills it from offset 0
			// with no slack.
			byte[] sysSid = new byte[admSid.BinaryLength];
			admSid.GetBinaryForm(sysSid, 0);
			return FetchEntry(new AdsPath("Adaxes", server, "<SID=" + Transform.ToHexString(sysSid) + ">"), clientContext, pipelined, requestedAttributes);
		}

		private static Search.AdmSearchResult LocateByWellKnownGuid(AdsPath bindPath, ClientContext clientContext, bool pipelined, string[] requestedAttributes)
		{
			if (bindPath.Server == null)
			{
				// The DN embedded in the well-known GUID value only chooses the replica server;
				// the original well-known path is kept as the path to bind.
				return FetchEntry(GetDefaultAdsPathForDN(((DNWithBinary)bindPath.WellKnownGuid).DN, bindPath.Path), clientContext, pipelined, requestedAttributes);
			}
			return FetchEntry(bindPath, clientContext, pipelined, requestedAttributes);
		}

		/// <summary>
		/// dn picks the server and path is what is bound; the two differ only for well-known GUID
		/// paths. A null replica server means no server holds the object, which is reported as
		/// no-such-object for path.
		/// </summary>
		private static AdsPath GetDefaultAdsPathForDN(string dn, string path)
		{
			string replicationServer = AdsiHelper.GetObjectReplicaServerName(new DN(dn));
			if (replicationServer == null)
			{
				throw new NoSuchObjectExceptionBuilder(new AdsPath((string)null, path)).CreateException();
			}
			return new AdsPath(replicationServer, path);
		}

		/// <summary>
		/// Runs a base-scope search that never chases referrals and returns the first entry. A
		/// no-such-object error is held back so a tombstone retry can still succeed. The retry runs
		/// only for paths under a Deleted Objects container.
		/// </summary>
		private static Search.AdmSearchResult FetchEntry(AdsPath adsPath, ClientContext clientContext, bool pipelined, string[] requestedAttributes)
		{
			Adsi.Search.DirectorySearcher searcher = new Adsi.Search.DirectorySearcherBuilder(clientContext, pipelined)
				.BaseObjectPath(adsPath)
				.ReferralChasing(ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER)
				.Scope(ADS_SCOPEENUM.ADS_SCOPE_BASE)
				.AddPropertiesToLoad(requestedAttributes.IsNullOrEmpty() ? new string[] { "1.1" } : requestedAttributes)
				.Build();
			// Keeps the directory's own no-such-object error so it is rethrown in preference to a
			// built one. It stays null when the search simply returned nothing.
			COMException actuallyNoSuchObject = null;
			try
			{
				Search.AdmSearchResult result = null;
				using (var enumerator = searcher.GetEnumerator())
				{
					if (enumerator.MoveNext())
					{
						result = enumerator.Current;
					}
				}
				if (result != null)
					return result;
			}
			catch (COMException ex)
			when (ex.ErrorCode == ComHresult.FromWin32(8240 /*ERROR_DS_NO_SUCH_OBJECT*/))
			{
				actuallyNoSuchObject = ex;
			}
			// Deleted objects can only be found with a tombstone search started in the Deleted Objects container.
			if (IsInDeletedObjectsContainer(adsPath))
			{
				// Reuses the same searcher with the tombstone flag set, so the base path, scope
				// and attributes of the retry match the first attempt.
				searcher.Tombstone = true;
				Search.AdmSearchResult tombstoneResult = null;
				using (var enumerator = searcher.GetEnumerator())
				{
					if (enumerator.MoveNext())
					{
						tombstoneResult = enumerator.Current;
					}
				}
				if (tombstoneResult != null)
					return tombstoneResult;
			}
			// Other COM errors from the first search are not caught and propagate directly. Only
			// an empty result or no-such-object reaches this throw.
			throw actuallyNoSuchObject ?? new NoSuchObjectExceptionBuilder(adsPath).CreateException();
		}

		/// <summary>
		/// Walks from the DN up through each Parent until the empty root, testing every RDN along
		/// the way. For "CN=x,CN=Deleted Objects,DC=d", the leaf CN=x fails and its parent matches,
		/// giving true. Non-DN paths are always false.
		/// </summary>
		private static bool IsInDeletedObjectsContainer(AdsPath adsPath)
		{
			if (adsPath.PathType != AdsPathType.DN)
				return false;
			Ldap.Rdn deletedObjectsContainer = new Ldap.Rdn("cn=Deleted Objects");
			Ldap.DN root = new Ldap.DN();
			for (Ldap.DN dn = new Ldap.DN(adsPath.DN); !dn.Equals(root); dn = dn.Parent)
			{
				if (dn.Leaf.Equals(deletedObjectsContainer))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Treats the two server-down codes alike; callers use it to skip an unreachable server
		/// rather than fail.
		/// </summary>
		private static bool IsServerDownException(COMException e)
		{
			return e.ErrorCode == ComHresult.FromWin32(8207 /*ERROR_DS_SERVER_DOWN*/) || e.ErrorCode == ComHresult.FromWin32(8250 /*ERROR_DS_SERVER_NOT_RUNNING*/);
		}

		#region ObjectGuidLocationCache

		/// <summary>
		/// Shared by LocateByGuid and the batch strategy, and guarded by the cache's own lock, so
		/// concurrent callers may use it.
		/// </summary>
		private readonly ObjectGuidLocationCache objectGuidLocations = new ObjectGuidLocationCache();

		#region class ObjectGuidLocationCache

		/// <summary>
		/// A two-generation cache bounded near 2 × sizeLimit entries. New and recently read entries
		/// live in alives and older ones in zombies. A key is kept in at most one generation,
		/// because each insert or promotion removes it from zombies first.
		/// </summary>
		private class ObjectGuidLocationCache
		{
			private const int sizeLimit = 1024;

			/// <summary>
			/// Returns null for unknown GUIDs. A hit in zombies moves the entry back to alives,
			/// which may first trigger a rotation, so entries that keep being read survive
			/// rotations.
			/// </summary>
			public string GetServer(Guid objectGuid)
			{
				using (syncRoot.EnterScope())
				{
					string server;
					if (alives.TryGetValue(objectGuid, out server))
						return server;
					if (zombies.Remove(objectGuid, out server))
					{
						EnsureLimitUnsafe();
						alives[objectGuid] = server;
						return server;
					}
				}
				return null;
			}

			/// <summary>
			/// Passing null forgets the GUID. The early return after removing it from alives relies
			/// on the key never being in both generations.
			/// </summary>
			public void SetServer(Guid objectGuid, string server)
			{
				using (syncRoot.EnterScope())
				{
					if (server == null)
					{
						if (alives.Remove(objectGuid))
							return;
						zombies.Remove(objectGuid);
					}
					else
					{
						EnsureLimitUnsafe();
						zombies.Remove(objectGuid);
						alives[objectGuid] = server;
					}
				}
			}

			/// <summary>
			/// Must be called with syncRoot held. Once alives reaches 1024 entries, the old zombies
			/// are cleared, alives becomes zombies, and the cleared dictionary is reused as the new
			/// empty alives. Every entry not read since the previous rotation is dropped.
			/// </summary>
			private void EnsureLimitUnsafe()
			{
				if (alives.Count < sizeLimit)
					return;
				var obsoletes = zombies;
				obsoletes.Clear();
				zombies = alives;
				alives = obsoletes;
			}

			private Dictionary<Guid, string> alives = new Dictionary<Guid, string>();
			private Dictionary<Guid, string> zombies = new Dictionary<Guid, string>();
			private readonly System.Threading.Lock syncRoot = new System.Threading.Lock();
		}
		#endregion
		#endregion

		#region BulkObjectLocateStrategy

		/// <summary>
		/// Keeps one result slot per distinct input key, initially null. A slot is filled only
		/// once, and ResolveAll runs the per-server stage before the serverless stage.
		/// </summary>
		private abstract class BulkObjectLocateStrategy<T>
		{
			private readonly AdmObjectLocator locator;
			private readonly ClientContext clientContext;
			private readonly bool pipelined;
			private readonly string[] requestedAttributes;
			private readonly Dictionary<T, Search.AdmSearchResult> results = new Dictionary<T, Search.AdmSearchResult>();

			protected BulkObjectLocateStrategy(AdmObjectLocator locator, IEnumerable<T> input, ClientContext clientContext, bool pipelined, string[] requestedAttributes)
			{
				this.locator = locator;
				foreach (var key in input)
				{
					// TryAdd collapses duplicate keys into one slot, so a repeated path is
					// searched only once.
					results.TryAdd(key, null);
				}
				this.clientContext = clientContext;
				this.pipelined = pipelined;
				this.requestedAttributes = requestedAttributes;
			}

			protected AdmObjectLocator Locator => locator;

			protected Dictionary<T, Search.AdmSearchResult> Results => results;

			protected ClientContext ClientContext => clientContext;

			protected bool Pipelined => pipelined;

			protected string[] RequestedAttributes => requestedAttributes;

			/// <summary>
			/// The per-server searches fill what they can; ResolveServerless then works only on the
			/// slots that are still null.
			/// </summary>
			public void ResolveAll()
			{
				ResolveGroupedByServers();
				ResolveServerless();
			}

			/// <summary>
			/// Applies the same normalization as the constructor so a caller's raw path finds its
			/// slot. A key that was never part of the input yields null.
			/// </summary>
			public Search.AdmSearchResult GetResult(T item)
			{
				item = NormalizeInputItem(item);
				return results.GetValueOrDefault(item);
			}

			/// <summary>
			/// Allows normalization of the input element prior to using as the key of the result dictionary.
			/// </summary>
			/// <param name="item">The item to normalize.</param>
			/// <returns>The normalized item. Subclasses which don't have to transform input items to normalize need not override this method.</returns>
			protected virtual T NormalizeInputItem(T item)
			{
				return item;
			}

			/// <summary>
			/// Returns a list of keys for which there is no result.
			/// </summary>
			/// <param name="prevUnresolved">The list of keys to probe. If <see langword="null"/>, the whole dictionary is reviewed, otherwise only the provided keys are reviewed.</param>
			/// <returns>The list of ids for which there is no result in the input dictionary. <see langword="null"/> if there is no such element.</returns>
			protected List<T> GetUnresolvedKeys(List<T> prevUnresolved)
			{
				List<T> unresolved = null;
				if (prevUnresolved == null)
				{
					foreach (var kvpair in results)
					{
						if (kvpair.Value == null)
						{
							if (unresolved == null)
								unresolved = new List<T>();
							unresolved.Add(kvpair.Key);
						}
					}
				}
				else
				{
					foreach (T id in prevUnresolved)
					{
						Search.AdmSearchResult result;
						// Keys absent from the dictionary are dropped, so passing the previous
						// list only narrows it.
						if (results.TryGetValue(id, out result) && result == null)
						{
							if (unresolved == null)
								unresolved = new List<T>();
							unresolved.Add(id);
						}
					}
				}
				return unresolved;
			}

			/// <summary>
			/// Creates <see cref="CompoundCriteriaItem"/> objects matching required objects, grouped by servers.
			/// </summary>
			/// <returns><see cref="Dictionary{TKey, TValue}"/> where the key is the server to query, and the value is criteria item to use in directory search.</returns>
			protected abstract Dictionary<string, CompoundCriteriaItem> CreateCriteriaItemsByServer();

			/// <summary>
			/// Adds attributes the subclass needs to map search results back to input keys.
			/// </summary>
			protected abstract void AddAdditionalPropertiesToFetch(HashSet<string> propertiesToFetch);

			/// <summary>
			/// Records one search result under whichever input keys it matches.
			/// </summary>
			protected abstract void SetResolvedObject(Search.AdmSearchResult searchResult);

			/// <summary>
			/// Resolves the keys that the per-server searches could not place or did not find.
			/// </summary>
			protected abstract void ResolveServerless();

			/// <summary>
			/// Runs one paged subtree search per server, rooted at the server's empty path. It
			/// loads the requested attributes plus the subclass extras. An invalid domain or an
			/// unreachable server is skipped, so its keys stay null for the serverless stage.
			/// </summary>
			private void ResolveGroupedByServers()
			{
				var valuesForServers = CreateCriteriaItemsByServer();
				if (valuesForServers.Count == 0)
					return;

				var propertiesToFetch = new HashSet<string>();
				if (requestedAttributes != null)
					propertiesToFetch.UnionWith(requestedAttributes);
				AddAdditionalPropertiesToFetch(propertiesToFetch);

				foreach (var pair in valuesForServers)
				{
					try
					{
						IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(pair.Key);
						var criteria = new Criteria()
							.AddType("*", pair.Value);
						foreach (var searchResult in new Adsi.Search.DirectorySearcherBuilder(clientContext, pipelined)
							.BaseObjectPath(new AdsPath(pair.Key, string.Empty))
							.Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
							.PageSize(AdsiHelper.GetServerMaxPageSize(serverInfo))
							.DoNotCacheResults()
							.AddPropertiesToLoad(propertiesToFetch.Count == 0 ? new[] { "1.1" } : propertiesToFetch.ToArray())
							.Criteria(criteria)
							.Build())
						{
							// A single result can fill several slots, for example both a GUID key
							// and a DN key for the same object.
							SetResolvedObject(searchResult);
						}
					}
					catch (InvalidDomainException)
					{
					}
					catch (COMException ex) when (IsServerDownException(ex))
					{
					}
				}
			}
		}
		#endregion

		#region BulkObjectLocateByPathStrategy...

		/// <summary>
		/// Batch strategy keyed by AdsPath. DN keys are stored in normalized form, so DNs that
		/// differ only in spelling share a slot.
		/// </summary>
		private sealed class BulkObjectLocateByPathStrategy : BulkObjectLocateStrategy<AdsPath>
		{
			public BulkObjectLocateByPathStrategy(AdmObjectLocator locator, IEnumerable<AdsPath> input, ClientContext clientContext, bool pipelined, string[] requestedAttributes)
				: base(locator, input.Select(NormalizePath), clientContext, pipelined, requestedAttributes) { }

			protected override AdsPath NormalizeInputItem(AdsPath item)
			{
				return NormalizePath(item);
			}

			/// <summary>
			/// For each unresolved GUID, SID or DN key, uses the explicit server or else derives
			/// one from the GUID cache, the SID's managed domain or the DN's replica. Values are
			/// then grouped by server, with server names compared case-insensitively. Keys with no
			/// derivable server are left for the serverless stage.
			/// </summary>
			protected override Dictionary<string, CompoundCriteriaItem> CreateCriteriaItemsByServer()
			{
				var servers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				Dictionary<string, List<Guid>> serverToGuidsMapping = null;
				Dictionary<string, List<string>> serverToDnsMapping = null;
				Dictionary<string, List<Sid>> serverToSidsMapping = null;
				foreach (var x in Results)
				{
					if (x.Value == null)
					{
						var adsPath = x.Key;
						var server = adsPath.Server;

						switch (x.Key.PathType)
						{
							case AdsPathType.Guid:
								if (server == null)
								{
									server = Locator.objectGuidLocations.GetServer(adsPath.Guid);
								}
								if (server != null)
								{
									if (serverToGuidsMapping == null)
									{
										serverToGuidsMapping = new Dictionary<string, List<Guid>>(StringComparer.OrdinalIgnoreCase);
									}
									List<Guid> guids;
									if (!serverToGuidsMapping.TryGetValue(server, out guids))
									{
										guids = new List<Guid>();
										serverToGuidsMapping.Add(server, guids);
									}
									guids.Add(adsPath.Guid);
								}
								break;
							case AdsPathType.Sid:
								if (server == null)
								{
									server = GetServerForSid(adsPath.Sid);
								}
								if (server != null)
								{
									if (serverToSidsMapping == null)
									{
										serverToSidsMapping = new Dictionary<string, List<Sid>>(StringComparer.OrdinalIgnoreCase);
									}
									List<Sid> sids;
									if (!serverToSidsMapping.TryGetValue(server, out sids))
									{
										sids = new List<Sid>();
										serverToSidsMapping.Add(server, sids);
									}
									sids.Add(adsPath.Sid);
								}
								break;
							case AdsPathType.DN:
								if (server == null)
								{
									server = GetServerForDN(adsPath.DN);
								}
								if (server != null)
								{
									if (serverToDnsMapping == null)
									{
										serverToDnsMapping = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
									}
									List<string> dns;
									if (!serverToDnsMapping.TryGetValue(server, out dns))
									{
										dns = new List<string>();
										serverToDnsMapping.Add(server, dns);
									}
									dns.Add(adsPath.DN);
								}
								break;
							default:
								// Other path types get no server grouping and are handled only by
								// the last serverless step.
								continue;
						}
						if (server != null)
						{
							servers.Add(server);
						}
					}
				}
				// Each server gets one OR criterion over its GUIDs, SIDs and DNs, so a batch costs
				// one search per server rather than one per path.
				var result = new Dictionary<string, CompoundCriteriaItem>(servers.Count, StringComparer.OrdinalIgnoreCase);
				foreach (var server in servers)
				{
					List<Guid> guids = null;
					serverToGuidsMapping?.TryGetValue(server, out guids);
					List<Sid> sids = null;
					serverToSidsMapping?.TryGetValue(server, out sids);
					List<string> dns = null;
					serverToDnsMapping?.TryGetValue(server, out dns);
					var compoundItem = CreateCompoundItem(guids, sids, dns);
					if (compoundItem != null)
					{
						result.Add(server, compoundItem);
					}
				}
				return result;
			}

			/// <summary>
			/// objectGuid and objectSid are loaded only when the batch contains GUID or SID keys,
			/// because SetResolvedObject reads them to map results back to those keys.
			/// </summary>
			protected override void AddAdditionalPropertiesToFetch(HashSet<string> propertiesToFetch)
			{
				if (!propertiesToFetch.Contains("objectGuid"))
				{
					foreach (var resultPair in Results)
					{
						if (resultPair.Key.PathType == AdsPathType.Guid)
						{
							propertiesToFetch.Add("objectGuid");
							break;
						}
					}
				}
				if (!propertiesToFetch.Contains("objectSid"))
				{
					foreach (var resultPair in Results)
					{
						if (resultPair.Key.PathType == AdsPathType.Sid)
						{
							propertiesToFetch.Add("objectSid");
							break;
						}
					}
				}
			}

			protected override void SetResolvedObject(Search.AdmSearchResult searchResult)
			{
				SetResolvedObject(searchResult, false);
			}

			/// <summary>
			/// Works in three stages over keys that are still null: a search across all
			/// directories, then a search on the backend server, then an individual Locate call for
			/// each remaining non-GUID, non-DN, non-SID path. Each stage sees only the keys left
			/// unresolved by the previous one.
			/// </summary>
			protected override void ResolveServerless()
			{
				var unresolvedKeys = GetUnresolvedKeys(null);
				if (unresolvedKeys == null)
				{
					return;
				}
				ResolveServerlessViaSearcher(unresolvedKeys, () => Adsi.Search.DirectorySearcherBuilder.Everywhere(ClientContext, Pipelined));
				unresolvedKeys = GetUnresolvedKeys(unresolvedKeys);
				if (unresolvedKeys == null)
				{
					return;
				}
				ResolveServerlessViaSearcher(unresolvedKeys, () => Adsi.Search.DirectorySearcherBuilder.Default(ClientContext, Pipelined, new AdsPath(BackendInfo.Instance.Server, "")));
				unresolvedKeys = GetUnresolvedKeys(unresolvedKeys);
				if (unresolvedKeys == null)
				{
					return;
				}
				foreach (var key in unresolvedKeys)
				{
					// GUID, DN and SID keys that both searches missed stay null. A single Locate
					// would only repeat the same lookup.
					if (key.PathType == AdsPathType.Guid || key.PathType == AdsPathType.DN || key.PathType == AdsPathType.Sid)
						continue;
					try
					{
						Adsi.Search.AdmSearchResult result = Locator.Locate(key, ClientContext, Pipelined, RequestedAttributes);
						// Have to assign, not use SetResolvedObject() because the key may have been normalized, so not equal to the ADsPath originally passed to us.
						Results[key] = result;
					}
					catch (COMException ex) when (IsServerDownException(ex) || ex.HResult == ComHresult.FromWin32(8240 /*ERROR_DS_NO_SUCH_OBJECT*/))
					{
					}
				}
			}

			/// <summary>
			/// Considers only keys without a server; keys naming a server were already handled per
			/// server. All of them are combined into one OR search built by builderFactory.
			/// </summary>
			private void ResolveServerlessViaSearcher(List<AdsPath> keysToResolve, Func<Adsi.Search.DirectorySearcherBuilder> builderFactory)
			{
				HashSet<string> propertiesToFetch = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				if (!RequestedAttributes.IsNullOrEmpty())
					propertiesToFetch.UnionWith(RequestedAttributes);
				List<Guid> guids = null;
				List<Sid> sids = null;
				List<string> dns = null;
				foreach (var key in keysToResolve)
				{
					if (string.IsNullOrEmpty(key.Server))
					{
						switch (key.PathType)
						{
							case AdsPathType.Guid:
								if (guids == null)
									guids = new List<Guid>();
								guids.Add(key.Guid);
								// objectGuid must be loaded, or SetResolvedObject could not map
								// the result back to a GUID key.
								propertiesToFetch.Add("objectGuid");
								break;
							case AdsPathType.Sid:
								if (sids == null)
									sids = new List<Sid>();
								sids.Add(key.Sid);
								propertiesToFetch.Add("objectSid");
								break;
							case AdsPathType.DN:
								if (dns == null)
									dns = new List<string>();
								dns.Add(key.DN);
								break;
						}
					}
				}
				var criterion = CreateCompoundItem(guids, sids, dns);
				if (criterion == null)
					return;
				var builder = builderFactory()
					.Criteria(new Criteria(criterion, "*"))
					.AddPropertiesToLoad(propertiesToFetch.ToArray());
				var searchResults = builder.Build();
				foreach (var searchResult in searchResults)
				{
					// serverlessOnly is true because these searches target no single server, so
					// only server-less keys are filled.
					SetResolvedObject(searchResult, true);
				}
			}

			/// <summary>
			/// ORs up to three parts and returns null when all lists are null. For example, guids
			/// [g1, g2] with dns [d1] gives OR(objectGuid in g1, g2; distinguishedName = d1). SID
			/// matches exclude objects whose adm-SearchAttrObjectType is foreignSecurityPrincipal.
			/// </summary>
			private static CompoundCriteriaItem CreateCompoundItem(List<Guid> guids, List<Sid> sids, List<string> dns)
			{
				var items = new CompoundCriteriaItem { LogicalOperator = LogicalOperator.Or };
				if (guids != null)
				{
					items.Items.Add(SimpleCriteriaItem.CombineWithOr("objectGuid", guids));
				}
				if (sids != null)
				{
					items.Items.Add(new CompoundCriteriaItem
					{
						LogicalOperator = LogicalOperator.And,
						Items = {
							SimpleCriteriaItem.CreateNotEqual("adm-SearchAttrObjectType", "foreignSecurityPrincipal"),
							SimpleCriteriaItem.CombineWithOr("objectSid", sids.Select(x => x.GetBinaryForm()))
						}
					});
				}
				if (dns != null)
				{
					items.Items.Add(SimpleCriteriaItem.CombineWithOr("distinguishedName", dns));
				}
				if (items.Items.Count == 0)
					return null;
				return items;
			}

			/// <summary>
			/// Offers the result under its own path, a server-less DN path, and server-specific and
			/// server-less GUID and SID paths. SetIfNotResolved ignores forms that are not input
			/// keys or are already filled, so the first result found for a key wins.
			/// </summary>
			private void SetResolvedObject(Search.AdmSearchResult searchResult, bool serverlessOnly)
			{
				if (!serverlessOnly)
					SetIfNotResolved(searchResult.AdsPath, searchResult);
				string objectDN = Search.AdmSearchResultExtensions.GetObjectDN(searchResult);
				AdsPath adsPath;
				if (objectDN != null)
				{
					adsPath = new AdsPath((string)null, objectDN);
					SetIfNotResolved(adsPath, searchResult);
				}
				Guid? objectGuid = Search.AdmSearchResultExtensions.GetObjectGuid(searchResult);
				if (objectGuid.HasValue)
				{
					if (!serverlessOnly)
					{
						adsPath = new AdsPath(searchResult.AdsPath.Server, objectGuid.Value);
						SetIfNotResolved(adsPath, searchResult);
					}
					adsPath = new AdsPath((string)null, objectGuid.Value);
					SetIfNotResolved(adsPath, searchResult);
				}
				Sid objectSid = searchResult.GetSidValue("objectSid");
				if (objectSid != null)
				{
					if (!serverlessOnly)
					{
						adsPath = new AdsPath("Adaxes", searchResult.AdsPath.Server, objectSid);
						SetIfNotResolved(adsPath, searchResult);
					}
					adsPath = new AdsPath("Adaxes", null, objectSid);
					SetIfNotResolved(adsPath, searchResult);
				}
			}

			/// <summary>
			/// For an account SID, the managed domain is found from its domain part. Any other SID
			/// is looked up as a whole. The managed domain's name serves as the server, and null
			/// means no managed domain matches.
			/// </summary>
			private static string GetServerForSid(Sid objectSid)
			{
				if (objectSid.IsAccountSid())
				{
					if (ManagedDomainServices.TryGetManagedDomain(objectSid.AccountDomainSid, out var managedDomain))
					{
						return managedDomain.Name;
					}
				}
				else
				{
					if (ManagedDomainServices.TryGetManagedDomain(objectSid, out var managedDomain))
					{
						return managedDomain.Name;
					}
				}
				return null;
			}

			private string GetServerForDN(string dn)
			{
				return AdsiHelper.GetObjectReplicaServerName(new Ldap.DN(dn));
			}

			/// <summary>
			/// Only fills slots that already exist and are still null. A server-less GUID key also
			/// records the server that answered in the shared cache, so later Locate calls for that
			/// GUID go straight to that server.
			/// </summary>
			private void SetIfNotResolved(AdsPath path, Search.AdmSearchResult result)
			{
				if (Results.TryGetValue(path, out var existingResult) && existingResult == null)
				{
					Results[path] = result;
					if (path.PathType == AdsPathType.Guid && string.IsNullOrEmpty(path.Server))
					{
						Locator.objectGuidLocations.SetServer(path.Guid, result.AdsPath.Server);
					}
				}
			}

			/// <summary>
			/// Re-renders a DN with AlwaysEscapeNumberSign so that equivalent spellings produce
			/// equal keys. A DN that fails to parse is kept as given, and null stays null.
			/// </summary>
			private static AdsPath NormalizePath(AdsPath input)
			{
				if (input == null)
					return null;
				if (input.PathType == AdsPathType.DN)
				{
					try
					{
						var normalizedDn = new DN(input.DN).ToString(Ldap.EscapeAttributeValueOptions.AlwaysEscapeNumberSign);
						return new AdsPath(input.Server, normalizedDn);
					}
					catch (Ldap.InvalidDNException)
					{
						// Do not break on invalid input
					}
				}
				return input;
			}
		}
		#endregion
	}
}
