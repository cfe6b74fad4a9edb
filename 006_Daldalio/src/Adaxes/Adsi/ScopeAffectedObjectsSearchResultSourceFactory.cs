/*
 * Produces a search result source that lists the members of a policy scope, narrowed by extra
 * criteria and then filtered through higher-priority scopes. The factory keeps the policy scope, a
 * copied list of higher-priority scopes and the criteria, and gives them to a new nested source
 * for each non-pipelined search. On its first fetch, the source starts an inner directory search
 * over the policy scope's members. It pulls that search's results in bounded steps, runs each step
 * through the higher-priority scopes and passes what is left to the result builder.
 */
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.ActivityScope;
using Task = System.Threading.Tasks.Task;

namespace Daldalio.Adaxes.Adsi
{
	internal class ScopeAffectedObjectsSearchResultSourceFactory : SearchResultSourceFactoryBase
	{
		private readonly List<ActivityScope.ActivityScope> _higherPriorityScopes;
		private readonly ActivityScope.ActivityScope _policyScope;
		private readonly Directory.Criteria.Criteria _extraCriteria;

		public ScopeAffectedObjectsSearchResultSourceFactory(ActivityScope.ActivityScope policyScope,
			ICollection<ActivityScope.ActivityScope> higherPriorityScopes, Directory.Criteria.Criteria extraCriteria)
		{
			_policyScope = policyScope;
			// Copied into a new list so later changes to the caller's collection do not change the
			// scopes applied by sources this factory creates.
			_higherPriorityScopes = new List<ActivityScope.ActivityScope>(higherPriorityScopes);
			_extraCriteria = extraCriteria;
		}

		protected override ISearchResultSource CreateNonPipelinedSource(SearchParameters searchParameters, ClientContext clientContext)
		{
			// The given searchParameters are not passed on; the inner search is built later from
			// the source's ToSearchParameters.
			return new ScopeAffectedObjectsSearchResultSource(_policyScope, _higherPriorityScopes, _extraCriteria, clientContext);
		}


		private class ScopeAffectedObjectsSearchResultSource : SearchResultSource
		{
			private readonly ActivityScope.ActivityScope _policyScope;
			private readonly List<ActivityScope.ActivityScope> _higherPriorityScopes;
			private readonly Directory.Criteria.Criteria _extraCriteria;
			private ISearchResultIterator _policyScopeIterator;


			public ScopeAffectedObjectsSearchResultSource(ActivityScope.ActivityScope policyScope, List<ActivityScope.ActivityScope> higherPriorityScopes,
				Directory.Criteria.Criteria extraCriteria, ClientContext clientContext) : base(clientContext)
			{
				_policyScope = policyScope;
				_higherPriorityScopes = higherPriorityScopes;
				_extraCriteria = extraCriteria;
			}


			protected override void Fetch(SearchFetchingResultBuilder resultBuilder)
			{
				// The step size is 500, capped by any non-zero page size and size limit: PageSize
				// 200 with SizeLimit 50 gives 50, and both at zero keep 500.
				var stepSize = 500;
				if (PageSize != 0) 
				{
					stepSize = Math.Min(PageSize, stepSize);
				}

				if (SizeLimit != 0) 
				{
					stepSize = Math.Min(SizeLimit, stepSize);
				}

				ICollection<AdmSearchResult> stepResults = new List<AdmSearchResult>(stepSize);

				// Waiting for a result that is not ready still uses up one iteration, so a step
				// can end with fewer than stepSize results while the search goes on.
				for (var i = 0; i < stepSize; i++)
				{
					if (!PolicyScopeIterator.MoveNext()) 
					{
						// Only a completed inner search passes on its limit flags and references
						// and marks this search completed; otherwise the loop pauses one
						// millisecond and tries again.
						if (PolicyScopeIterator.IsSearchCompleted) 
						{
							if (PolicyScopeIterator.IsSizeLimitExceeded) 
							{
								resultBuilder.SetSizeLimitIsExceeded();
							}
							if (PolicyScopeIterator.IsTimeLimitExceeded) 
							{
								resultBuilder.SetTimeLimitIsExceeded();
							}

							resultBuilder.AddSearchReferences(PolicyScopeIterator.SearchReferences);
							resultBuilder.SetSearchIsCompleted();
							break;
						}
						Thread.Sleep(1);
						continue;
					}

					stepResults.Add(PolicyScopeIterator.Current);
				}

				// In list order, each higher-priority scope receives the previous one's output,
				// and its return value replaces the step; once a step is empty, the remaining
				// scopes are not called.
				foreach (var higherPriorityScope in _higherPriorityScopes)
				{
					if (stepResults.Count == 0) break;

					stepResults = higherPriorityScope.ComplementSearchResult(stepResults);
				}

				foreach (var result in stepResults)
				{
					resultBuilder.AddSearchResult(result);
				}
			}


			protected override async Task FetchAsync(SearchFetchingResultBuilder resultBuilder, CancellationToken cancellationToken)
			{
				var stepSize = 500;
				if (PageSize != 0) 
				{
					stepSize = Math.Min(PageSize, stepSize);
				}

				if (SizeLimit != 0) 
				{
					stepSize = Math.Min(SizeLimit, stepSize);
				}

				ICollection<AdmSearchResult> stepResults = new List<AdmSearchResult>(stepSize);

				for (var i = 0; i < stepSize; i++)
				{
					// Same stepping as Fetch, but the iterator is awaited with the caller's
					// cancellation token.
					if (!await PolicyScopeIterator.MoveNextAsync(cancellationToken))
					{
						if (PolicyScopeIterator.IsSearchCompleted)
						{
							if (PolicyScopeIterator.IsSizeLimitExceeded)
							{
								resultBuilder.SetSizeLimitIsExceeded();
							}
							if (PolicyScopeIterator.IsTimeLimitExceeded)
							{
								resultBuilder.SetTimeLimitIsExceeded();
							}

							resultBuilder.AddSearchReferences(PolicyScopeIterator.SearchReferences);
							resultBuilder.SetSearchIsCompleted();
							break;
						}

						Thread.Sleep(1);
						continue;
					}

					stepResults.Add(PolicyScopeIterator.Current);
				}

				foreach (var higherPriorityScope in _higherPriorityScopes)
				{
					if (stepResults.Count == 0) break;

					stepResults = higherPriorityScope.ComplementSearchResult(stepResults);
				}

				foreach (var result in stepResults)
				{
					resultBuilder.AddSearchResult(result);
				}
			}

			protected override void Dispose(bool disposing)
			{
				base.Dispose(disposing);

				// The inner iterator exists only after PolicyScopeIterator has been read, so null
				// means no fetch ever started it.
				if (disposing && _policyScopeIterator != null) 
				{
					_policyScopeIterator.Dispose();
					_policyScopeIterator = null;
				}
			}

			private ISearchResultIterator PolicyScopeIterator
			{
				get 
				{
					// Built once, on first access, from this source's own search parameters: the
					// extra criteria are ANDed onto its criteria, VirtualRoot is turned off, and
					// the policy scope's members factory supplies the results.
					if (_policyScopeIterator == null) 
					{
						var searchParameters = ToSearchParameters();
						searchParameters.Criteria = searchParameters.Criteria.And(_extraCriteria, true);
						searchParameters.VirtualRoot = false;
						searchParameters.SearchResultSourceFactory = _policyScope.CreateMembersSearchResultSourceFactory();

						var searcher = DirectorySearcherBuilder.WithParameters(searchParameters).Build();
						_policyScopeIterator = searcher.ExecuteSearch();
					}

					return _policyScopeIterator;
				}
			}
		}
	}
}
