using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Task = System.Threading.Tasks.Task;

namespace Daldalio.Adaxes.Adsi.Search
{
	/// <summary>
	/// Provides a search result iterator implementation.
	/// </summary>
	internal sealed class SearchResultIteratorImpl : ISearchResultIterator, IAdmSearchResultIterator, IDisposable
	{
		#region Fields (10) 

		private ISearchResultSource source;
		private SearchResultIteratorCache cache;
		private List<ICollection<Uri>> searchReferences;
		private bool isSearchCompleted;
		private bool isSizeLimitExceeded;
		private bool isTimeLimitExceeded;
		private AdmDirectorySynchronization resultDirectorySynchronization;
		private AdmSearchPagingInfo resultPagingInfo;
		private AdmDirectoryVirtualListView resultVirtualListView;
		/// <summary>
		/// True only when this object created the source; a source passed in from outside is
		/// disposed only if the caller asked for it.
		/// </summary>
		private readonly bool closeSource;
		private bool disposed;

		#endregion Fields 

		#region Constructors (2) 

		/// <summary>
		/// Initializes a new instance of the <see cref="SearchResultIteratorImpl"/> class with the specified source.
		/// </summary>
		/// <param name="source">A search result source.</param>
		/// <param name="useCache">A value indicating whether caching is enabled.</param>
		/// <param name="closeSource"><see langword="true"/> to close source on dispose; otherwise, <see langword="false"/>.</param>
		public SearchResultIteratorImpl(ISearchResultSource source, bool useCache, bool closeSource)
		{
			this.source = source;
			this.cache = new SearchResultIteratorCache(useCache);
			this.searchReferences = new List<ICollection<Uri>>();
			this.closeSource = closeSource;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SearchResultIteratorImpl"/> class from the specified search parameters and client context.
		/// </summary>
		/// <param name="searchParameters">
		/// A <see cref="SearchParameters"/> object containing search parameters.
		/// </param>
		/// <param name="clientContext">
		/// A client context.
		/// </param>
		/// <param name="pipelined">
		/// <para>
		/// <see langword="true"/> to enable pipelined mode; otherwise, <see langword="false"/>.
		/// </para>
		/// </param>
		public SearchResultIteratorImpl(
			SearchParameters searchParameters,
			ClientContext clientContext,
			bool pipelined)
		{
			if (searchParameters == null)
			{
				throw new ArgumentNullException("searchParameters");
			}

			var factory = searchParameters.SearchResultSourceFactory ?? DefaultSearchResultSourceFactory.Instance;
			this.source = factory.CreateSource(searchParameters, clientContext, pipelined);
			// Each iterator gives its source fresh shared data so no state is carried over between
			// searches.
			this.source.SetSharedData(new SearchResultSourceSharedData());
			// The source was built here, so this object owns it and disposes it.
			this.closeSource = true;
			this.cache = new SearchResultIteratorCache(searchParameters.CacheResults);
			this.searchReferences = new List<ICollection<Uri>>();
		}

		#endregion Constructors 

		#region ISearchResultIterator Members 

		/// <summary>
		/// Gets the client context.
		/// </summary>
		/// <value>
		/// <para>
		/// A client context, on behalf of which the connection to Active Directory is established.
		/// </para>
		/// <para>
		/// If the client context is not available, a null reference.
		/// </para>
		/// </value>
		public ClientContext ClientContext
		{
			get
			{
				return this.source.ClientContext;
			}
		}

		/// <summary>
		/// Gets a value that indicates whether the iterator supports pipelines.
		/// </summary>
		/// <value><see langword="true"/> if the iterator supports pipelines; otherwise, <see langword="false"/>.</value>
		public bool Pipelined
		{
			get
			{
				return this.source.Pipelined;
			}
		}

		/// <summary>
		/// Advances the enumerator to the next element of the collection of search results.
		/// </summary>
		/// <returns>
		/// <para>
		/// <see langword="true"/> if the enumerator was successfully advanced to the next element;
		/// <see langword="false"/> if the enumerator has passed the end of the collection.
		/// </para>
		/// </returns>
		public bool MoveNext(bool useCacheOnly)
		{
			// Throw if disposed
			ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

			// Trying to get item from cache
			if (this.cache.MoveNext())
			{
				// Cache has some items
				return true;
			}

			// If we only need items from cache
			if (useCacheOnly)
			{
				// Can not get more items from search
				return false;
			}

			// Check if search is completed
			if (this.IsSearchCompleted)
			{
				// No more search results
				return false;
			}

			// Fetch search results (also fills the cache)
			this.FetchSearchResults();

			// Fetching of search results is completed. Try to get an item again!
			return this.cache.MoveNext();
		}

		/// <summary>
		/// Advances searching in Active Directory to the next available result set.
		/// </summary>
		/// <param name="cancellationToken">The token to cancel the operation.</param>
		/// <returns>
		/// <para><see langword="true"/> if there is more search results to retrieve in the result set; 
		/// <see langword="false"/> if no more records are available in the result set.</para>
		/// </returns>
		public async Task<bool> MoveNextAsync(CancellationToken cancellationToken)
		{
			// Throw if disposed
			ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

			// Trying to get item from cache
			if (this.cache.MoveNext())
			{
				// Cache has some items
				return true;
			}

			// Check if search is completed
			if (this.IsSearchCompleted)
			{
				// No more search results
				return false;
			}

			// Fetch search results (also fills the cache)
			await FetchSearchResultsAsync(cancellationToken);

			// Fetching of search results is completed. Try to get an item again!
			return this.cache.MoveNext();
		}

		/// <summary>
		/// Gets the number of found entries.
		/// </summary>
		/// <value>The number of found entries.</value>
		public int Count
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				// If we need to have a count,
				// we must put all the entries in cache.
				if (!this.cache.UseCache)
				{
					// Needs the cache because uncached items are discarded as they are consumed.
					throw new InvalidOperationException(
						AdsiStrings.ErrorPropertyCanNotBeUsedCacheTurnedOff);
				}

				// Fetches the remaining batches until the search is completed, so the whole
				// result is counted.
				while (!this.IsSearchCompleted)
				{
					this.FetchSearchResults();
				}

				return this.cache.Count;
			}
		}

		/// <summary>
		/// Gets an object representing search results.
		/// </summary>
		/// <value>An object representing search results.</value>
		public AdmSearchResult Current
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				return this.cache.Current;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the search was completed.
		/// </summary>
		/// <value><see langword="true"/> if the search was completed; otherwise, <see langword="false"/>.</value>
		public bool IsSearchCompleted
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				return isSearchCompleted;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the size limit for the search was exceeded.
		/// </summary>
		/// <value><see langword="true"/> if the size limit for the search was exceeded; otherwise, <see langword="false"/>.</value>
		public bool IsSizeLimitExceeded
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				return isSizeLimitExceeded;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the time limit for the search was exceeded.
		/// </summary>
		/// <value><see langword="true"/> if the time limit for the search was exceeded; otherwise, <see langword="false"/>.</value>
		public bool IsTimeLimitExceeded
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				return isTimeLimitExceeded;
			}
		}

		/// <summary>
		/// Gets the DirSync control result information.
		/// </summary>
		/// <value>The DirSync control result information.</value>
		public AdmDirectorySynchronization ResultDirectorySynchronization
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				return this.resultDirectorySynchronization;
			}
		}

		/// <summary>
		/// Gets information about the received page.
		/// </summary>
		/// <value>
		/// <para>
		/// An <see cref="AdmSearchPagingInfo"/> containing information about the
		/// received page.<para/>
		/// If not set, a null reference.
		/// </para>
		/// </value>
		public AdmSearchPagingInfo ResultPagingInfo
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				return this.resultPagingInfo;
			}
		}

		/// <summary>
		/// Gets the VirtualListView control result information.
		/// </summary>
		/// <value>The VirtualListView control result information.</value>
		public AdmDirectoryVirtualListView ResultVirtualListView
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				return this.resultVirtualListView;
			}
		}

		/// <summary>
		/// Gets search references.
		/// </summary>
		/// <value>The search references.</value>
		public ICollection<ICollection<Uri>> SearchReferences
		{
			get
			{
				// Throw if disposed
				ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

				// A read-only view; references collected by later fetches still appear in it.
				return searchReferences.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets a list of search results in the form of an array.
		/// </summary>
		/// <returns>
		/// <para>Returns an array consisting of elements of AdmSearchResult type.</para>
		/// </returns>
		public AdmSearchResult[] FetchAll()
		{
			// Throw if disposed
			ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

			var admSearchResults = new List<AdmSearchResult>();

			do
			{
				// Waiting until the end of search
				if (this.MoveNext())
				{
					admSearchResults.Add(this.Current);
				}
				else
				{
					if (this.isSearchCompleted)
					{
						break;
					}

					// A failed MoveNext with the search still running waits 1 ms and retries; this
					// loop ends only when the search is marked complete.
					Thread.Sleep(1);
				}
			}
			while (true);

			return admSearchResults.ToArray();
		}

		/// <summary>
		/// Gets a list of search results asynchronously in the form of an array.
		/// </summary>
		/// <returns>
		/// A task that represents the asynchronous operation. The task result is an array consisting of elements of AdmSearchResult type.
		/// </returns>
		public async Task<AdmSearchResult[]> FetchAllAsync()
		{
			// Throw if disposed
			ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

			var result = new List<AdmSearchResult>();

			do
			{
				// Waiting until the end of search
				if (await this.MoveNextAsync(CancellationToken.None))
				{
					result.Add(this.Current);
				}
				else
				{
					if (this.isSearchCompleted)
					{
						break;
					}

					// Same retry as FetchAll, without blocking the thread between tries.
					await Task.Delay(1);
				}
			}
			while (true);

			return result.ToArray();
		}

		/// <summary>
		/// Advances the enumerator to the next element of the collection of search results.
		/// </summary>
		/// <returns>
		/// <para>
		/// <see langword="true"/> if the enumerator was successfully advanced to the next element;
		/// <see langword="false"/> if the enumerator has passed the end of the collection.
		/// </para>
		/// </returns>
		public bool MoveNext()
		{
			return this.MoveNext(false);
		}

		/// <summary>
		/// Gets the next page of search results.
		/// </summary>
		/// <returns>
		/// An array consisting of elements of <see cref="AdmSearchResult"/> type.
		/// </returns>
		public AdmSearchResult[] GetNextPage()
		{
			List<AdmSearchResult> searchResultPage = null;

			bool continueLoop = true;

			while (continueLoop)
			{
				// Items already in the cache are used first; the source is asked for more only
				// when the page is still empty.
				bool isNextPossible = this.MoveNext(true);

				if (!isNextPossible)
				{
					if (searchResultPage != null)
					{
						// A partly filled page is returned as is rather than fetching again, so a
						// page may hold fewer than PageSize items.
						continueLoop = false;
						continue;
					}

					if (!this.MoveNext(false))
					{
						continueLoop = false;
						continue;
					}
				}

				if (searchResultPage == null)
				{
					searchResultPage = new List<AdmSearchResult>();
				}

				var searchResult = this.Current;
				searchResultPage.Add(searchResult);

				// A PageSize of 0 means no limit: the page is everything cached plus one fetch.
				if (this.source.PageSize != 0 && searchResultPage.Count >= this.source.PageSize)
				{
					continueLoop = false;
				}
			}

			// Returns an empty array, never null, when nothing was found.
			return searchResultPage?.ToArray() ?? [];
		}

		/// <summary>
		/// Gets the next page of search results asynchronously.
		/// </summary>
		/// <returns>
		/// A task that represents the asynchronous operation. The task result is an array consisting of elements of <see cref="AdmSearchResult"/> type.
		/// </returns>
		public async Task<AdmSearchResult[]> GetNextPageAsync()
		{
			List<AdmSearchResult> searchResultPage = null;

			bool continueLoop = true;

			while (continueLoop)
			{
				// Synchronous cache-only step; only the fetch below runs asynchronously.
				bool isNextPossible = this.MoveNext(true);

				if (!isNextPossible)
				{
					if (searchResultPage != null)
					{
						continueLoop = false;
						continue;
					}

					// Same rule as GetNextPage: the source is asked only while the page is still
					// empty.
					if (!await this.MoveNextAsync(CancellationToken.None))
					{
						continueLoop = false;
						continue;
					}
				}

				if (searchResultPage == null)
				{
					searchResultPage = new List<AdmSearchResult>();
				}

				var searchResult = this.Current;
				searchResultPage.Add(searchResult);

				if (this.source.PageSize != 0 && searchResultPage.Count >= this.source.PageSize)
				{
					continueLoop = false;
				}
			}

			return searchResultPage?.ToArray() ?? [];
		}

		/// <summary>
		/// Moves the current position of the iterator to the previous search result.
		/// </summary>
		/// <returns>
		/// <para><see langword="true"/> if the previous result set is not a first one;
		/// otherwise, <see langword="false"/> is returned and the iterator is placed
		/// before the first found entry.
		/// </para>
		/// </returns>
		/// <exception cref="System.InvalidOperationException">
		/// <para>The <see cref="SearchParameters.CacheResults"/> property is disabled.</para>
		/// </exception>
		public bool MovePrevious()
		{
			// Throw if disposed
			ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

			return this.cache.MovePrevious();
		}

		/// <summary>
		/// Resets the current position of the iterator to its initial position.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">
		/// <para>The <see cref="SearchParameters.CacheResults"/> property is disabled.</para>
		/// </exception>
		public void Reset()
		{
			// Throw if disposed
			ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());

			this.cache.Reset();
		}

		/// <summary>
		/// Cancels the asynchronous data acquisition in progress and releases all resources used by the object.
		/// If current operation is synchronous, just releases all resources used by the object.
		/// </summary>
		public void AbandonSearch()
		{
			// Always throws; abandoning a search is not supported here.
			throw new NotSupportedException(AdsiStrings.ErrorAsynchronousSearchIsNotSupported);
		}

		#endregion ISearchResultIterator Members 

		#region Methods (4) 

		/// <summary>
		/// Fetches next search result bunch.
		/// </summary>
		private void FetchSearchResults()
		{
			// A false result ends the search even if no fetched batch reported completion.
			if (!this.source.FetchNext())
			{
				// No more results
				if (!this.isSearchCompleted)
				{
					this.isSearchCompleted = true;
				}
				return;
			}

			this.PostFetchSearchResults(this.source.CurrentResult);
		}

		private async Task FetchSearchResultsAsync(CancellationToken cancellationToken)
		{
			if (!await this.source.FetchNextAsync(cancellationToken))
			{
				// No more results
				if (!this.isSearchCompleted)
				{
					this.isSearchCompleted = true;
				}
				return;
			}

			this.PostFetchSearchResults(this.source.CurrentResult);
		}

		private void PostFetchSearchResults(SearchFetchingResult searchFetchingResult)
		{
			// Results go into the cache first so the MoveNext call that follows can return them.
			this.cache.AddRange(searchFetchingResult.SearchResults);

			this.searchReferences.AddRange(searchFetchingResult.SearchReferences);

			// The completion and limit flags only ever change from false to true; a later batch
			// cannot clear them.
			if (searchFetchingResult.IsSearchCompleted)
			{
				this.isSearchCompleted = true;
			}

			if (searchFetchingResult.IsSizeLimitExceeded)
			{
				this.isSizeLimitExceeded = true;
			}

			if (searchFetchingResult.IsTimeLimitExceeded)
			{
				this.isTimeLimitExceeded = true;
			}

			// Control results from a batch replace earlier ones only when present, so the last
			// non-null value is kept.
			if (searchFetchingResult.ResultDirectorySynchronization != null)
			{
				this.resultDirectorySynchronization =
					searchFetchingResult.ResultDirectorySynchronization;
			}

			if (searchFetchingResult.ResultPagingInfo != null)
			{
				this.resultPagingInfo =
					searchFetchingResult.ResultPagingInfo;
			}

			if (searchFetchingResult.ResultVirtualListView != null)
			{
				this.resultVirtualListView =
					searchFetchingResult.ResultVirtualListView;
			}
		}

		/// <summary>
		/// Releases all resources used by the iterator.
		/// </summary>
		public void Dispose()
		{
			if (!this.disposed)
			{
				this.disposed = true;

				// Close result set
				if (this.closeSource)
				{
					(this.source as IDisposable)?.Dispose();
				}

				// Fields are cleared even when the source is not owned, so nothing is kept alive
				// after dispose.
				this.source = null;
				this.cache = null;
				this.searchReferences = null;
			}
		}

		#endregion Methods 
	}
}
