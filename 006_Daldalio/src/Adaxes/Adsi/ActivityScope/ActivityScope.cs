/*
 * Represents an activity scope as an ordered, read-only list of ScopeItem rules and answers which
 * directory objects it covers. Every constructor ends with the items sorted by ScopeItemComparer,
 * so exclusions come before inclusions. Each query walks that list in order, and the first item
 * that matches an object decides: an exclusion match drops the object, an inclusion match keeps
 * it, and no match leaves it out of scope. DN sets and search results are narrowed item by item,
 * so each object is decided once. A private factory turns the scope into a search source of its
 * members.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.ActivityScope
{
	internal class ActivityScope
	{
		/// <summary>
		/// Loads scope item objects by DN from the replicated partition, reading only the
		/// attributes ScopeItem.Create needs. An empty collection skips the search and yields an
		/// empty scope. Results for which Create returns null are left out.
		/// </summary>
		public ActivityScope(ICollection<string> scopeItemDNs)
		{
			ExceptionHelper.ThrowIfNull(scopeItemDNs, "scopeItemDNs");

			List<ScopeItem> scopeList = new List<ScopeItem>();

			if (scopeItemDNs.Count > 0)
			{
				DirectorySearcher searcher = DirectorySearcherBuilder.Default(
					BackendInfo.Instance.ReplicatedPartition.PartitionPath)
					.AddPropertiesToLoad(
						"objectGuid",
						"adm-ScopeBaseObjectGuid",
						"adm-ScopeBaseObjectDomain",
						"adm-ScopeExclude",
						"adm-ScopeInheritance",
						"adm-ScopeType")
					.Criteria(Criteria.CreateForDNs(scopeItemDNs, "*"))
					.Build();

				foreach (AdmSearchResult item in searcher)
				{
					ScopeItem scopeItem = ScopeItem.Create(item);
					if (scopeItem != null)
					{
						scopeList.Add(scopeItem);
					}
				}
				scopeList.Sort(ScopeItemComparer.Instance);
			}

			this.scopeItems = scopeList.AsReadOnly();
		}

		public ActivityScope(ICollection<AdmSearchResult> scopeItemSearchResults)
		{
			if (scopeItemSearchResults == null)
			{
				throw new ArgumentNullException("scopeItemSearchResults");
			}

			List<ScopeItem> scopeList = new List<ScopeItem>();
			foreach (AdmSearchResult item in scopeItemSearchResults)
			{
				ScopeItem scopeItem = ScopeItem.Create(item);
				if (scopeItem != null)
				{
					scopeList.Add(scopeItem);
				}
			}

			scopeList.Sort(ScopeItemComparer.Instance);
			this.scopeItems = scopeList.AsReadOnly();
		}

		public ActivityScope(ICollection<ActivityScope> scopes)
		{
			// Merges the items of several scopes into one list and re-sorts it, so an exclusion
			// from any source scope is checked before every inclusion of the merged scope.
			List<ScopeItem> scopeList = new List<ScopeItem>(scopes.Sum(scope => scope.scopeItems.Count));

			foreach (ActivityScope scope in scopes)
			{
				scopeList.AddRange(scope.scopeItems);
			}

			scopeList.Sort(ScopeItemComparer.Instance);
			this.scopeItems = scopeList.AsReadOnly();
		}

		public ActivityScope(IList<ScopeItem> scopeItems) : this(scopeItems, false)
		{
		}

		/// <summary>
		/// Copies the items into a new list, so later changes to the caller's list do not reach
		/// this scope; areItemsSorted lets callers that keep the existing order skip the sort.
		/// </summary>
		private ActivityScope(IList<ScopeItem> scopeItems, bool areItemsSorted)
		{
			if (scopeItems == null)
			{
				throw new ArgumentNullException("scopeItems");
			}

			List<ScopeItem> scopeList = new List<ScopeItem>(scopeItems);
			if (!areItemsSorted)
			{
				scopeList.Sort(ScopeItemComparer.Instance);
			}

			this.scopeItems = scopeList.AsReadOnly();
		}

		public bool IsEmpty
		{
			get
			{
				if (scopeItems.Count == 0)
				{
					return true;
				}

				return false;
			}
		}

		public ReadOnlyCollection<ScopeItem> ScopeItems
		{
			get
			{
				return this.scopeItems;
			}
		}

		/// <summary>
		/// Returns DNs of objects from <paramref name="dns"/> 
		/// which are effectively excluded from this scope.
		/// </summary>
		public ICollection<string> GetOnlyExcluded(
			ICollection<string> dns, ActivityScopeCalculationContext context)
		{
			if (dns == null)
			{
				throw new ArgumentNullException("dns");
			}
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			return GetIncludedOrExcludedObjectDNs(dns, true, context);
		}

		/// <summary>
		/// Returns DNs of objects from <paramref name="dns"/> 
		/// which are effectively included into this scope.
		/// </summary>
		public ICollection<string> GetOnlyIncluded(
			ICollection<string> dns, ActivityScopeCalculationContext context)
		{
			if (dns == null)
			{
				throw new ArgumentNullException("dns");
			}
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			return GetIncludedOrExcludedObjectDNs(dns, false, context);
		}
		
		/// <summary>
		/// Returns DNs of objects from <paramref name="dns"/> 
		/// which are effectively included into this scope
		/// with respect to objects' membership in excluded groups.
		/// </summary>
		public ICollection<string> FilterByMembership(
			ICollection<string> dns, ActivityScopeCalculationContext context)
		{
			if (dns == null)
			{
				throw new ArgumentNullException("dns");
			}
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// by default all objects are not included
			Dictionary<string, bool> isIncludedByDN = new Dictionary<string, bool>(
				dns.Count, StringComparer.OrdinalIgnoreCase);

			// Dictionary.Add throws on a repeated key, so dns must not contain the same DN twice,
			// ignoring case.
			foreach (string dn in dns)
			{
				isIncludedByDN.Add(dn, false);
			}

			List<string> includedObjectDNs = new List<string>();
			// Each DN is removed once some item reports it, whether that item includes or excludes
			// it, so later items cannot override the first match. DNs matched by no item are never
			// returned.
			foreach (ScopeItem scopeItem in this.scopeItems)
			{
				// Stops early once every DN has been decided.
				if (isIncludedByDN.Count == 0)
				{
					break;
				}
				
				ICollection<string> processedDNs = scopeItem.FilterByMembership(
					isIncludedByDN.Keys, context);
				foreach (string dn in processedDNs)
				{
					if (scopeItem.Exclude == false)
					{
						includedObjectDNs.Add(dn);
					}
					isIncludedByDN.Remove(dn);
				}
			}

			return includedObjectDNs;
		}

		public bool IsInScope(IAdmTop obj)
		{
			return IsInScope(obj, ActivityScopeCalculationContext.Default);
		}

		public bool IsInScope(IAdmTop obj, ActivityScopeCalculationContext context)
		{
			if (obj is null)
			{
				throw new ArgumentNullException("obj");
			}

			// The cast requires obj to implement IAdmObject; ScopeItem.IsInScope receives the
			// non-pipelined form.
			IAdmObject admObject = ((IAdmObject)obj).AsNonPipelined();

			// The first matching item decides, because items are sorted with exclusions first; an
			// object matched by no item is out of scope.
			foreach (ScopeItem scopeItem in this.scopeItems)
			{
				if (scopeItem.IsInScope(admObject, context))
				{
					return !scopeItem.Exclude;
				}
			}

			return false;
		}

		public ICollection<AdmSearchResult> IntersectSearchResults(ICollection<AdmSearchResult> source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			return PerformSearchResultFilterOperation(source, SetOperation.Intersect);
		}

		public ICollection<AdmSearchResult> ComplementSearchResult(ICollection<AdmSearchResult> source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			return PerformSearchResultFilterOperation(source, SetOperation.Complement);
		}

		public ISearchResultSourceFactory CreateMembersSearchResultSourceFactory()
		{
			return new ScopeSearchResultSourceFactory(this);
		}

		public ActivityScope ResolveValueReferences(IAdmObject objectToResolveValueReferences)
		{
			// Each item is resolved against the given object, and the resulting list keeps the
			// current sorted order.
			List<ScopeItem> scopeItems = new List<ScopeItem>();
			foreach (ScopeItem scopeItem in this.ScopeItems)
			{
				scopeItems.Add(scopeItem.ResolveValueReferences(objectToResolveValueReferences));
			}

			// This won't change .ScopeItems ordering
			return new ActivityScope(scopeItems, areItemsSorted: true);
		}

		/// <summary>
		/// Returns true if the scope can include objects in the specified domain.
		/// </summary>
		/// <param name="domainName">Fully qualified domain name of a domain.</param>
		public bool CanHaveObjectsInDomain(string domainName)
		{
			// if any exclusion covers all objects in the domain, this scope can't have objects in this domain
			foreach (ScopeItem scopeItem in this.ScopeItems)
			{
				if (scopeItem.Exclude)
				{
					// A null result from IncludeAllObjectsInDomain counts as not covering the
					// whole domain.
					bool? includesAllObjects = scopeItem.IncludeAllObjectsInDomain(domainName);
					if (includesAllObjects.GetValueOrDefault())
					{
						return false;
					}
				}
			}

			// if any inclusion can have objects in this domain, so can this scope
			foreach (ScopeItem scopeItem in this.ScopeItems)
			{
				// Exclusions that cover only part of the domain are ignored here, so a domain with
				// at least one possible inclusion yields true.
				if (scopeItem.Exclude)
				{
					continue;
				}
				if (scopeItem.CanHaveObjectsInDomain(domainName))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns only DNs whose first matching item is on the requested side; DNs first matched by
		/// the other side are dropped without being reported, following first-match order.
		/// </summary>
		private ICollection<string> GetIncludedOrExcludedObjectDNs(
			ICollection<string> sourceDNs, 
			bool returnExcluded,
			ActivityScopeCalculationContext context)
		{
			// following is a procedure of cumulative application of scope items
			// to the object DNs starting from the first one:

			// list of unprocessed dns
			// some of them are included and the others are DNs of objects from exclusions
			HashSet<string> unprocessedDNs = new HashSet<string>(
				sourceDNs, StringComparer.InvariantCultureIgnoreCase);
			// Worked example with items sorted as an exclusion for group G and then an inclusion
			// for container C. For GetOnlyIncluded, a DN in both G and C is consumed by the
			// exclusion without being reported, and a DN only in C is returned; GetOnlyExcluded
			// returns the first DN and drops the second. DNs no item matches are in neither
			// result.
			List<string> processedDNs = new List<string>();

			foreach (ScopeItem scopeItem in this.scopeItems)
			{
				if (unprocessedDNs.Count == 0)
				{
					break;
				}

				// Items on the other side still consume the DNs they match, so a later item on the
				// requested side cannot report those DNs.
				if (scopeItem.Exclude != returnExcluded)
				{
					unprocessedDNs.ExceptWith(scopeItem.FilterByMembership(unprocessedDNs, context));
					continue;
				}

				ICollection<string> returnedDNs = scopeItem.FilterByMembership(unprocessedDNs, context);
				unprocessedDNs.ExceptWith(returnedDNs);
				processedDNs.AddRange(returnedDNs);
			}

			return processedDNs;
		}

		private List<AdmSearchResult> PerformSearchResultFilterOperation(
			ICollection<AdmSearchResult> source, SetOperation operation)
		{
			// Results are indexed by DN, ignoring case. Results whose path is not a DN are skipped
			// and so appear in neither the intersection nor the complement, and for duplicate DNs
			// only the first result is kept.
			Dictionary<string, AdmSearchResult> sourceByDN = new Dictionary<string, AdmSearchResult>(
				source.Count, StringComparer.OrdinalIgnoreCase);
			foreach (AdmSearchResult item in source)
			{
				if (item.AdsPath.PathType != AdsPathType.DN)
				{
					continue;
				}

				// do not overwrite an existing search result
				if (sourceByDN.ContainsKey(item.AdsPath.DN))
				{
					continue;
				}
				sourceByDN.Add(item.AdsPath.DN, item);
			}

			List<AdmSearchResult> returnedSearchResults = new List<AdmSearchResult>();
			foreach (ScopeItem scopeItem in this.ScopeItems)
			{
				if (sourceByDN.Count == 0)
				{
					break;
				}

				// Always uses the default context, with no caches.
				ICollection<string> dns = scopeItem.FilterByMembership(
					sourceByDN.Keys, ActivityScopeCalculationContext.Default);
				foreach (string dn in dns)
				{
					AdmSearchResult searchResult;
					if (sourceByDN.TryGetValue(dn, out searchResult))
					{
						// Intersect keeps results first matched by an inclusion, and Complement
						// keeps those first matched by an exclusion. Either way a matched DN is
						// removed so later items do not see it.
						switch (operation)
						{
							case SetOperation.Intersect:
								if (scopeItem.Exclude == false)
								{
									returnedSearchResults.Add(searchResult);
								}
								break;
							case SetOperation.Complement:
								if (scopeItem.Exclude)
								{
									returnedSearchResults.Add(searchResult);
								}
								break;
							default:
								return returnedSearchResults;
						}
						
						sourceByDN.Remove(dn);
					}
				}
			}

			// DNs matched by no item lie outside every inclusion, so the complement also returns
			// them. For example, with one exclusion item and source DNs X (excluded) and Y
			// (unmatched), Complement yields X then Y while Intersect yields nothing.
			if (operation == SetOperation.Complement)
			{
				returnedSearchResults.AddRange(sourceByDN.Values);
			}
			return returnedSearchResults;
		}

		private readonly ReadOnlyCollection<ScopeItem> scopeItems;

		private class ScopeItemComparer : Comparer<ScopeItem>
		{
			private static readonly ScopeItemComparer instance = new ScopeItemComparer();

			public static Comparer<ScopeItem> Instance
			{
				get
				{
					return instance;
				}
			}

			/// <summary>
			/// Orders nulls first, then exclusions before inclusions, then by type weight, then by
			/// the integer value of Inheritance. Items equal on all three compare as 0, and
			/// List.Sort is not stable, so their relative order is not fixed.
			/// </summary>
			public override int Compare(ScopeItem x, ScopeItem y)
			{
				if (x == null)
				{
					if (y == null)
					{
						return 0;
					}
					else
					{
						return -1;
					}
				}
				else if (y == null)
				{
					return 1;
				}
				else
				{
					if (x.Exclude != y.Exclude)
					{
						if (x.Exclude)
						{
							return -1;
						}
						else
						{
							return 1;
						}
					}
					else if (x.Type != y.Type)
					{
						return Comparer<int>.Default.Compare(GetTypeWeight(x.Type), GetTypeWeight(y.Type));
					}
					else if (x.Inheritance != y.Inheritance)
					{
						return Comparer<int>.Default.Compare((int)x.Inheritance, (int)y.Inheritance);
					}
				}

				return 0;
			}

			/// <summary>
			/// Lower weights sort earlier: container 1, whole directory 2, business unit 3, group
			/// 4, configuration 5, and any other type 100, after all of them.
			/// </summary>
			private static int GetTypeWeight(ADM_SCOPEBASEOBJECTTYPE_ENUM type)
			{
				switch (type)
				{
					case ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPEBASEOBJECTTYPE_CONTAINER:
						return 1;
					case ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPEBASEOBJECTTYPE_ALL_DIRECTORY:
						return 2;
					case ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPEBASEOBJECTTYPE_BUSINESSUNIT:
						return 3;
					case ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPEBASEOBJECTTYPE_GROUP:
						return 4;
					case ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPEBASEOBJECTTYPE_CONFIGURATION:
						return 5;
					default:
						return 100;
				}
			}
		}

		private enum SetOperation
		{
			Intersect,
			Complement,
		}

		/// <summary>
		/// Implements source of search results corresponding to this scope.
		/// </summary>
		private class ScopeSearchResultSourceFactory : SearchResultSourceFactoryBase
		{
			public ScopeSearchResultSourceFactory(ActivityScope scope)
			{
				this.scope = scope;
			}

			/// <summary>
			/// Each inclusion becomes an inner search source of its members. Exclusions are not
			/// searched; they are passed through Invert and gathered into a separate scope that
			/// filters the results later.
			/// </summary>
			protected override ISearchResultSource CreateNonPipelinedSource(
				SearchParameters searchParameters, ClientContext clientContext)
			{
				List<ISearchResultSource> innerSources = new List<ISearchResultSource>();

				List<ScopeItem> excludedItems = new List<ScopeItem>();
				try
				{
					foreach (ScopeItem scopeItem in this.scope.ScopeItems)
					{
						if (scopeItem.Exclude)
						{
							excludedItems.Add(scopeItem.Invert());
						}
						else
						{
							ISearchResultSource source = scopeItem.CreateMembersSearchResultSource(clientContext);
							innerSources.Add(source);
						}
					}

					ActivityScope excludingScope = null;
					if (excludedItems.Count > 0)
					{
						excludingScope = new ActivityScope(excludedItems);
					}
					return new ScopeSearchResultSource(excludingScope, innerSources, clientContext);
				}
				catch (Exception)
				{
					foreach (ISearchResultSource source in innerSources)
					{
						(source as IDisposable)?.Dispose();
					}
					throw;
				}
			}

			private readonly ActivityScope scope;
		}

		/// <summary>
		/// Represents a source of search results corresponding to this scope.
		/// </summary>
		private class ScopeSearchResultSource : AggregateSearchResultSource
		{
			public ScopeSearchResultSource(
				ActivityScope excludingScope, 
				ICollection<ISearchResultSource> innerSources,
				ClientContext clientContext)
				:
				base(innerSources, false, true, clientContext)
			{
				this.excludingScope = excludingScope;
			}

			/// <summary>
			/// Each batch of results from the inner sources passes through the excluding scope's
			/// ComplementSearchResult before being added; with no exclusions the batch is added as
			/// is.
			/// </summary>
			protected override void AddSearchResults(
				SearchFetchingResultBuilder resultBuilder, 
				ICollection<AdmSearchResult> searchResults)
			{
				if (excludingScope != null)
				{
					searchResults = excludingScope.ComplementSearchResult(searchResults);
				}
				base.AddSearchResults(resultBuilder, searchResults);
			}

			private readonly ActivityScope excludingScope;
		}
	}
}
