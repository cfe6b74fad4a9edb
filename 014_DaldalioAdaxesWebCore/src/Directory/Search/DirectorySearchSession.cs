/*
 * Holds one user's search session over a set of directory roots. Initialize resolves each
 * requested root and keeps only roots where a one-object search with the root's criteria finds a
 * match at the root or beneath it; it flags each root that does not match itself. For each kept
 * root, LoadNotSuitableParents builds a Lazy map on first use, from a container DN to its
 * non-matching child containers that still lead to matches. GetNotSuitableParentsUnder and
 * IsNotSuitableParent read that map through GetRootFor, which picks the deepest kept root
 * containing a DN. Id and IdleInterval are set once before Initialize, and queries before
 * Initialize throw InvalidOperationException. Dispose cancels the token that Initialize and the
 * lazy loads check between steps.
 */
using Microsoft.AspNetCore.Http;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using DirectoryObjectDto = Daldalio.Adaxes.Models.Directory.DirectoryObjectDto;

namespace Daldalio.Adaxes.Web.Core.Directory.Search
{
	[ServiceRegistration]
	public sealed class DirectorySearchSession : IDirectorySearchSession, IDisposable
	{
		/// <summary>
		/// Boolean property added to a root's Properties while its suitability is checked; it stays
		/// only when the base-level search does not return the root itself, and IsNotSuitableParent
		/// reads it when asked about the root DN.
		/// </summary>
		public const string NotSuitablePropertyName = "admweb-virtualNotSuitable";

		private readonly IDirectorySearcherFactory searcherFactory;
		private readonly IConfigurationUtils configUtils;
		private readonly IDirectoryObjectKeyResolver keyResolver;
		/// <summary>
		/// Cancelled by Dispose; its token is read at the start of Initialize and of each lazy
		/// load.
		/// </summary>
		private readonly CancellationTokenSource cancellationTokenSource;

		private Guid? id;
		private TimeSpan? idleInterval;

		/// <summary>
		/// Null until Initialize runs; then holds only the roots that passed the match check, in
		/// request order.
		/// </summary>
		private List<RootInfo> roots;

		public DirectorySearchSession(IDirectorySearcherFactory searcherFactory, IConfigurationUtils configUtils,
			IDirectoryObjectKeyResolver keyResolver)
		{
			this.searcherFactory = searcherFactory;
			this.configUtils = configUtils;
			this.keyResolver = keyResolver;
			this.cancellationTokenSource = new CancellationTokenSource();
		}

		#region IDirectorySearchSession implementation

		/// <summary>
		/// Write-once: the setter throws if a value was already set, and the getter throws until
		/// one is.
		/// </summary>
		public Guid Id
		{
			get
			{
				if (this.id is null)
					throw new InvalidOperationException(Strings.ErrorPropertyNotSet);

				return this.id.Value;
			}
			set
			{
				if (this.id is not null)
					throw new InvalidOperationException(Strings.ErrorPropertyReadOnly);

				this.id = value;
			}
		}

		/// <summary>
		/// Same write-once rule as Id; the session manager fills it from the scope storage's idle
		/// timeout.
		/// </summary>
		public TimeSpan IdleInterval
		{
			get
			{
				if (this.idleInterval is null)
					throw new InvalidOperationException(Strings.ErrorPropertyNotSet);

				return this.idleInterval.Value;
			}
			set
			{
				if (this.idleInterval is not null)
					throw new InvalidOperationException(Strings.ErrorPropertyReadOnly);

				this.idleInterval = value;
			}
		}

		/// <summary>
		/// Builds a new array of the kept root objects on each read; throws if Initialize hasn't
		/// run.
		/// </summary>
		public DirectoryObjectDto[] Roots
		{
			get
			{
				if (this.roots is null)
					throw new InvalidOperationException();

				var res = new DirectoryObjectDto[this.roots.Count];
				for (var i = 0; i < this.roots.Count; i++)
					res[i] = this.roots[i].Object;

				return res;
			}
		}

		/// <summary>
		/// Returns the non-matching child containers recorded under objectDN in the map of the
		/// deepest kept root that contains it. The result is empty when no root contains it, when
		/// the map is null or when objectDN has no entry. The first call for a root triggers its
		/// lazy subtree search.
		/// </summary>
		public string[] GetNotSuitableParentsUnder(DN objectDN)
		{
			ExceptionHelper.ThrowIfNull(objectDN, nameof(objectDN));

			var root = GetRootFor(objectDN);
			if (root is null)
				return Array.Empty<string>();

			return root.Value.GetNotSuitableParentsUnder(objectDN.ToString());
		}

		/// <summary>
		/// A DN counts as a not-suitable parent either when it is a kept root still carrying the
		/// NotSuitablePropertyName flag, or when it appears in the list stored under its own parent
		/// DN.
		/// </summary>
		public bool IsNotSuitableParent(DN objectDN)
		{
			ExceptionHelper.ThrowIfNull(objectDN, nameof(objectDN));

			var root = GetRootFor(objectDN);
			if (root is null)
				return false;

			var objDnStr = objectDN.ToString();
			if (DN.StringComparer.Equals(objDnStr, root.Value.Object.DN))
				return root.Value.Object.Properties.TryGetFirstValue<bool>(NotSuitablePropertyName, out var isNotSuitableRoot)
						&& isNotSuitableRoot;

			// Lists are keyed by parent DN, so membership is checked in the parent's list; e.g.
			// for OU=B,OU=A,DC=x the list under OU=A,DC=x is scanned.
			var notSuitableParents = root.Value.GetNotSuitableParentsUnder(objectDN.Parent.ToString());
			foreach (var notSuitableParent in notSuitableParents)
				if (DN.StringComparer.Equals(notSuitableParent, objDnStr))
					return true;

			return false;
		}

		#endregion

		#region IDisposable implementation

		public void Dispose()
		{
			// Cancel comes first so that a running Initialize or lazy load stops at its next
			// ThrowIfCancellationRequested; a lazy load that starts after disposal fails with
			// ObjectDisposedException when it reads Token.
			this.cancellationTokenSource.Cancel();
			this.cancellationTokenSource.Dispose();
		}

		#endregion

		/// <summary>
		/// Fills roots and must run after Id and IdleInterval are set and before any query. Each
		/// root costs up to two one-object searches here, while the full subtree walk is deferred
		/// to the lazy map.
		/// </summary>
		public async Task Initialize(CreateDirectorySearchSessionRootDto[] rootsArg)
		{
			ExceptionHelper.ThrowIfNull(rootsArg, nameof(rootsArg));

			var cancellationToken = cancellationTokenSource.Token;

			var createObjParams = new CreateDirectoryObjectDtoParameters();
			// All requested keys are resolved in one batch, and the results are matched back to
			// each request by key below.
			var resolvedRoots = await keyResolver.ResolveObjectKeysAsync(
				Array.ConvertAll(rootsArg, requestRoot => requestRoot.Object), createObjParams);

			this.roots = new List<RootInfo>(rootsArg.Length);

			foreach (var requestRoot in rootsArg)
			{
				cancellationToken.ThrowIfCancellationRequested();

				// A key missing from the result or mapped to null drops that root silently.
				if (!resolvedRoots.TryGetValue(requestRoot.Object, out var rootObj) || rootObj == null)
					continue;

				// analyze root suitability

				rootObj.Properties.Add(NotSuitablePropertyName, new object[] { true });
				// The root has just been flagged as not matching; the flag is removed below only
				// if the base-level search returns the root itself.
				var rootDN = new DN(rootObj.DN);

				// first look only at objects under the root
				var scope = new ChildObjectsScopeDto
				{
					BaseObject = new DNDirectoryObjectKey(rootDN),
					Criteria = requestRoot.Criteria,
					Depth = ChildObjectsScopeDepth.BaseObject
				};

				var searcher = this.searcherFactory.CreateSearcher(scope, createObjParams, this,
					CreateSearcherOptions.SkipSortingDesiredObjects);
				// SizeLimit 1 stops after the first hit, since only the presence of a match
				// matters here.
				searcher.SizeLimit = 1;
				var results = searcher.ExecuteAsSearchResults();

				bool isNotSuitable = false;

				// The root itself matches: drop the flag and keep the root.
				if (results.Length != 0)
				{
					// suitable
					rootObj.Properties.Remove(NotSuitablePropertyName);
					isNotSuitable = true;
				}
				else
				{
					// also look at descendants of the root
					scope.Depth = ChildObjectsScopeDepth.Descendants;

					// The root doesn't match, so the same one-object probe runs over Descendants;
					// if that also finds nothing, the root is left out of roots entirely.
					var subtreeSearcher = this.searcherFactory.CreateSearcher(scope, createObjParams, this,
						CreateSearcherOptions.SkipSortingDesiredObjects);
					subtreeSearcher.SizeLimit = 1;
					var subtreeResults = subtreeSearcher.ExecuteAsSearchResults();

					if (subtreeResults.Length != 0)
						isNotSuitable = true;
				}

				if (isNotSuitable)
				{
					// root is not suitable because there probably is something fisible underneath (often in a subtree),
					// so we don't want the client ot always perform searches with this root as the base later as they will return
					// nothing. find and prepare actually Not suitable objects under the root

					// lazy initialization so that it could be done in parallel for multiple roots
					var notSuitableParentsMap = new Lazy<Dictionary<string, string[]>>(() =>
						LoadNotSuitableParents(rootObj, requestRoot.Criteria));

					// The Lazy defers the subtree walk until the first query touching this root.
					// Its default thread-safe mode runs LoadNotSuitableParents once even under
					// concurrent first queries. The lambda captures this iteration's rootObj and
					// requestRoot.
					roots.Add(new RootInfo(rootObj, notSuitableParentsMap));
				}
			}
		}

		/// <summary>
		/// Returns the root equal to objectDN at once; otherwise returns the ancestor root with the
		/// longest DN string, e.g. with roots OU=A,DC=x and OU=B,OU=A,DC=x, a DN under OU=B picks
		/// the second. On equal lengths the earlier root wins, and the result is null when no root
		/// contains the DN.
		/// </summary>
		private RootInfo? GetRootFor(DN objectDN)
		{
			if (this.roots is null)
				throw new InvalidOperationException();

			RootInfo? parent = null;

			foreach (var root in this.roots)
			{
				var rootDN = new DN(root.Object.DN);
				if (objectDN.Equals(rootDN))
					return root;
				else if (objectDN.IsDescendantOf(rootDN))
				{
					if (parent.HasValue && parent.Value.Object.DN.Length >= root.Object.DN.Length)
						continue;
					parent = root;
				}
			}

			return parent;
		}

		/// <summary>
		/// Walks the root's whole subtree with the criteria and records, for every container DN on
		/// the path to a returned object, whether that container itself was returned. Returns null
		/// when the criteria accept every parent container, which GetNotSuitableParentsUnder treats
		/// as empty.
		/// </summary>
		private Dictionary<string, string[]> LoadNotSuitableParents(DirectoryObjectDto root, CriteriaDto criteria)
		{
			var cancellationToken = this.cancellationTokenSource.Token;

			var containerTypes = configUtils.GetContainerObjectTypes();

			if (DoesCriteriaIncludeAllParents(root, criteria, containerTypes))
				return null; // this will save time later when building supportingContainers

			// root object should have been suitable ir we wouldn't have gotten this far,
			// so it shouldn't be included in notSuitableObjects collection, but still must be
			// considered when building the tree below
			DN rootDN = new DN(root.DN);

			var scope = new ChildObjectsScopeDto
			{
				BaseObject = new DNDirectoryObjectKey(rootDN),
				Criteria = criteria,
				Depth = ChildObjectsScopeDepth.Subtree
			};

			var searcher = this.searcherFactory.CreateSearcher(scope, new CreateDirectoryObjectDtoParameters(), this,
				CreateSearcherOptions.SkipSortingDesiredObjects);

			// don't even think about faking paging here
			searcher.PageSize = 500;

			// Pages are read until GetNextPage returns null; the iterator is disposed when the
			// method exits, including on cancellation.
			using var itr = searcher.Execute();

			cancellationToken.ThrowIfCancellationRequested();

			var currPage = itr.GetNextPage();
			var containersMap = new Dictionary<DN, bool>();

			while (currPage != null)
			{
				foreach (var obj in currPage)
				{
					var dn = new DN(obj.DN);
					// A returned object of a configured container type is itself a match, so it is
					// marked true; the indexer overwrites any false set earlier when it was seen
					// as a parent.
					if (containerTypes.Contains(obj.ObjectType))
						containersMap[dn] = true;

					// if object wasn't returned as suitable, it can still be a parent for suitable objects
					AddParentContainerDNs(dn, rootDN, containersMap);
				}

				cancellationToken.ThrowIfCancellationRequested();
				currPage = itr.GetNextPage();
			}

			return BuildNotSuitableParentsMap(containersMap);
		}

		/// <summary>
		/// Null criteria or an empty type list accept everything. On-premise directories need the
		/// first "container" type entry to carry no Items. Otherwise every container-typed entry
		/// must be unfiltered, and either all configured container types are listed or
		/// organizationalUnit is the only type listed; e.g. with several configured container
		/// types, {organizationalUnit} gives true and {organizationalUnit, user} gives false.
		/// </summary>
		private static bool DoesCriteriaIncludeAllParents(DirectoryObjectDto root, CriteriaDto criteria,
			HashSet<string> containerTypes)
		{
			if (criteria is null)
				return true;

			if (criteria.ObjectTypes.IsNullOrEmpty())
				return true;

			if (root.DirectoryType == DirectoryType.OnPremise)
			{
				// in AD "container" == organizationalUnit, so it just needs to be "container" for the criteria to be accepting all parents
				var oc = criteria.ObjectTypes.FirstOrDefault(o =>
					StringComparer.OrdinalIgnoreCase.Equals(o.Type, "container"));
				
				if (oc is null)
					return false;

				if (oc.Items is not null && !oc.Items.Items.IsNullOrEmpty())
					return false;

				return true;
			}
			else
			{
				var includesContainer = false;
				var containersIncludedWithoutExtraFilter = new HashSet<string>(criteria.ObjectTypes.Length,
					StringComparer.OrdinalIgnoreCase);

				foreach (var objectType in criteria.ObjectTypes)
				{
					if (!containerTypes.Contains(objectType.Type))
						includesContainer = true;
					else
					{
						if (objectType.Items is not null && !objectType.Items.Items.IsNullOrEmpty())
							return false;
						containersIncludedWithoutExtraFilter.Add(objectType.Type);
					}
				}

				if (containersIncludedWithoutExtraFilter.Count == containerTypes.Count)
					return true;

				if (!includesContainer && containersIncludedWithoutExtraFilter.Count == 1 &&
					StringComparer.OrdinalIgnoreCase.Equals(containersIncludedWithoutExtraFilter.First(),
						"organizationalUnit"))
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Adds each ancestor of dn as false unless already present, so an existing true is kept.
		/// The walk goes upward until it reaches the root, a DN with one RDN or a dc leaf. E.g.
		/// CN=u,OU=B,OU=A,DC=x under root OU=A,DC=x adds OU=B,OU=A,DC=x, then OU=A,DC=x, and stops
		/// there.
		/// </summary>
		private static void AddParentContainerDNs(DN dn, DN rootDN, Dictionary<DN, bool> map)
		{
			// parent of the root shouldn't be included, so we won't even add root to the map
			if (IsRootContainer(dn, rootDN))
				return;

			var parentDN = dn.Parent;
			if (!map.ContainsKey(parentDN))
				map.Add(parentDN, false);

			// recursive helps to not call Parent/IsRootContainer twice for the parents
			AddParentContainerDNs(parentDN, rootDN, map);
		}

		/// <summary>
		/// Keeps only false entries, which are containers that were never returned but lie on a
		/// path to a returned object. Each is filed under its parent's DN string when that parent
		/// is also in the map; e.g. OU=B,OU=A,DC=x is listed under OU=A,DC=x. The root, whose
		/// parent is never added, is never listed.
		/// </summary>
		private static Dictionary<string, string[]> BuildNotSuitableParentsMap(Dictionary<DN, bool> containersMap)
		{
			var tempMap = new Dictionary<string, List<string>>(DN.StringComparer);

			// here containersMap contains all Not Suitable but visible objects
			foreach (var container in containersMap)
			{
				// we don't care about suitable containers
				if (container.Value) // i.e. isSuitable
					continue;

				// if container has been loaded as well then it must be visible
				var parentDN = container.Key.Parent;
				if (containersMap.ContainsKey(parentDN))
				{
					// Not Suitable AND visible <=> notSuitableVisible
					var parentDNStr = parentDN.ToString();
					if (!tempMap.TryGetValue(parentDNStr, out var childList))
					{
						childList = new List<string>();
						tempMap.Add(parentDNStr, childList);
					}
					childList.Add(container.Key.ToString());
				}
			}

			// Keys use DN.StringComparer, the same comparer RootInfo lookups go through;
			// GetNotSuitableParentsUnder hands out these arrays as stored.
			var map = new Dictionary<string, string[]>(tempMap.Count, DN.StringComparer);
			foreach (var notSuitableUnderParent in tempMap)
				map.Add(notSuitableUnderParent.Key, notSuitableUnderParent.Value.ToArray());

			return map;
		}

		/// <summary>
		/// Returning true stops the upward walk at the root itself, at a DN with at most one RDN,
		/// or at a DN whose Leaf type is dc.
		/// </summary>
		private static bool IsRootContainer(DN dn, DN rootDN)
		{
			if (rootDN.Equals(dn))
				return true;

			// dnComponents[0] may be domain ("domainDNS" or "dc"), don't go there
			if (dn.Rdns.Count <= 1 || StringComparer.OrdinalIgnoreCase.Equals("dc", dn.Leaf.Type))
				return true;

			return false;
		}

		/// <summary>
		/// Pairs a kept root object with its lazily built map, whose value is null when the
		/// criteria accept all parents.
		/// </summary>
		private readonly struct RootInfo
		{
			public DirectoryObjectDto Object { get; }
			private Lazy<Dictionary<string, string[]>> NotSuitableParents { get; }

			public RootInfo(DirectoryObjectDto obj, Lazy<Dictionary<string, string[]>> notSuitableParents)
			{
				Object = obj;
				NotSuitableParents = notSuitableParents;
			}

			/// <summary>
			/// Reading Value runs the lazy load on the first call, so this can block on a full
			/// subtree search and rethrow any error from it.
			/// </summary>
			public string[] GetNotSuitableParentsUnder(string objectDN)
			{
				if (NotSuitableParents.Value == null)
					return Array.Empty<string>();
				else if (NotSuitableParents.Value.TryGetValue(objectDN, out var notSuitable))
					return notSuitable ?? Array.Empty<string>();
				return Array.Empty<string>();
			}
		}
	}
}
