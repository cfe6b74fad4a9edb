namespace Daldalio.Adaxes.Adsi.Search;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using ADSI = Daldalio.Adaxes.Interop.Adsi;

/// <summary>
/// Public iterator that builds a pipelined search source from the parameters and forwards every
/// member to an inner implementation. Every member except Dispose throws once the iterator has been
/// disposed.
/// </summary>
internal class SearchResultIteratorPipelined : Remoting.AdmMarshalByRefObject,
  ISearchResultIterator, IAdmSearchResultIterator, IDisposable
{
  #region Constructor

  /// <summary>
  /// Initializes an instance of the <see cref="SearchResultIteratorPipelined" />
  /// class.
  /// </summary>
  /// <param name="searchParameters">
  /// An <see cref="SearchParameters"/> instance containing all the necessary
  /// information about the search.
  /// </param>
  /// <param name="clientContext">
  /// An <see cref="ClientContext"/> instance containing the context in which
  /// the iterator is being created.
  /// </param>
  /// <param name="additionalRequestedProperties">
  /// Property names to request additionally.
  /// </param>
  /// <param name="additionalRequestedSecurityDescriptorInfo">
  /// Security descriptor info to request additionally.
  /// </param>
  public SearchResultIteratorPipelined(
    SearchParameters searchParameters, ClientContext clientContext,
    string[] additionalRequestedProperties,
    ADS_SECURITY_INFO_ENUM additionalRequestedSecurityDescriptorInfo)
  {
    // A null parameter set is rejected here, before the factory is chosen, because the factory is
    // read from the parameters themselves.
    if (searchParameters == null) {
      throw new ArgumentNullException("searchParameters");
    }

    // When the parameters carry no factory of their own, the default factory instance is used.
    ISearchResultSourceFactory sourceFactory =
      searchParameters.SearchResultSourceFactory ??
      DefaultSearchResultSourceFactory.Instance;
    // The true argument asks for a pipelined source, so the factory also requires a non-null
    // client context.
    ISearchResultSource source =
      sourceFactory.CreateSource(searchParameters, clientContext, true);
    // One shared-data instance is created per iterator and handed to the root source. Decorators
    // pass it down to their inner sources, so the whole chain shares one cache.
    source.SetSharedData(new SearchResultSourceSharedData());
    // Only pipelined sources accept the extra properties and security descriptor info. Other
    // sources silently ignore them.
    if (source is IPipelinedSearchResultSource pipelinedSource) {
      pipelinedSource.SetAdditionalRequestedInfo(
        additionalRequestedProperties, additionalRequestedSecurityDescriptorInfo
      );
    }
    // The inner iterator takes over the source, and disposing the inner iterator is the only
    // disposal path for that source here.
    this.innerIterator = new SearchResultIteratorImpl(
      source,
      searchParameters.CacheResults,
      true
    );
  }

  #endregion

  #region ISearchResultIterator Members

  /// <summary>
  /// Returns the context in which the iterator was created.
  /// </summary>
  public ClientContext ClientContext
  {
    get {
      ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
      return this.innerIterator.ClientContext;
    }
  }

  /// <summary>
  /// Gets a value indicating whether this <see cref="ISearchResultIterator"/> is pipelined.
  /// </summary>
  /// <value>
  /// <see langword="true"/> if current iterator is pipelined;
  /// otherwise, <see langword="false"/>.
  /// </value>
  public bool Pipelined
  {
    get {
      ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
      return this.innerIterator.Pipelined;
    }
  }

  /// <summary>
  /// Moves the IEnumerator to the next element of the collection.
  /// </summary>
  /// <param name="useCacheOnly"><see langword="true" /> if next element is to be retrieved from the cache only, or
  /// <see langword="false" /> otherwise.</param>
  /// <returns>
  /// <see langword="false" /> if there are no more elements in the collection, or
  /// <see langword="true" /> otherwise.
  /// </returns>
  public bool MoveNext(bool useCacheOnly)
  {
    // The cache-only flag is forwarded unchanged. Its meaning is defined by the inner iterator.
    ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
    return this.innerIterator.MoveNext(useCacheOnly);
  }

  /// <summary>
  /// Advances the iterator to the next element in the collection asynchronously.
  /// </summary>
  /// <param name="cancellationToken">A token to observe to cancel the operation before it completes.</param>
  /// <returns>
  /// A task that, when completed, indicates whether any more elements remain in the collection.
  /// You can cancel the operation at any time using the <see cref="CancellationToken"/> associated
  /// with <paramref name="cancellationToken"/>.
  /// </returns>
  public Task<bool> MoveNextAsync(CancellationToken cancellationToken)
  {
    ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
    return this.innerIterator.MoveNextAsync(cancellationToken);
  }

  /// <summary>
  /// Returns the number of elements currently in the collection.
  /// </summary>
  /// <returns>
  /// Returns the number of elements currently in the collection.
  /// </returns>
  public int Count
  {
    get {
      ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
      return this.innerIterator.Count;
    }
  }

  /// <summary>
  /// Gets the current element in the collection.
  /// </summary>
  public AdmSearchResult Current {
    get {
      ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
      return this.innerIterator.Current;
    }
  }

  /// <summary>
  /// Gets a value indicating whether all of the records matching the search conditions are retrieved.
  /// </summary>
  /// <value>
  /// <see langword="true" /> if all of the records matching the search conditions are retrieved,
  /// <see langword="false" /> otherwise.
  /// </value>
  public bool IsSearchCompleted {
    get {
      ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
      return this.innerIterator.IsSearchCompleted;
    }
  }

  /// <summary>
  /// Gets a value indicating whether search operation is terminated due to the client limit on number of
  /// objects to be returned.
  /// </summary>
  /// <value>
  /// <see langword="true" /> if the size limit is exceeded; otherwise, <see langword="false" />.
  /// </value>
  public bool IsSizeLimitExceeded
  {
    get {
      ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
      return this.innerIterator.IsSizeLimitExceeded;
    }
  }

  /// <summary>
  /// Gets a value indicating whether search operation is terminated due to time limit exceed, as described
  /// by the <see cref="SearchParameters.ServerTimeLimit"/> property.
  /// </summary>
  /// <value>
  ///     <see langword="true"/> if the time limit is exceeded,
  /// <see langword="false"/> otherwise.
  /// </value>
  public bool IsTimeLimitExceeded
  {
    get {
      ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
      return this.innerIterator.IsTimeLimitExceeded;
    }
  }

  /// <summary>
  /// Retrieves the directory synchronization object resulting from the search.
  /// </summary>
  public AdmDirectorySynchronization ResultDirectorySynchronization
  {
    get {
      ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
      return this.innerIterator.ResultDirectorySynchronization;
    }
  }

  /// <summary>
  /// If paged search parameters are specified,
  /// this property retrieves the object containing the information about the performed search.
  /// </summary>
  /// <value>
  /// Instance of <see cref="AdmSearchPagingInfo"/> class containing the results of the performed search.
  /// </value>
  public AdmSearchPagingInfo ResultPagingInfo {
    get {
      ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
      return this.innerIterator.ResultPagingInfo;
    }
  }

  /// <summary>
  /// If virtual list view search parameters are specified,
  /// this property retrieves the object containing the results of virtual list view search.
  /// </summary>
  /// <value>
  /// Instance of <see cref="AdmDirectoryVirtualListView"/> class containing the results of the virtual list view search.
  /// </value>
  public AdmDirectoryVirtualListView ResultVirtualListView {
    get {
      ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
      return this.innerIterator.ResultVirtualListView;
    }
  }

  /// <summary>
  /// Retrieves search result references returned by last page search request.
  /// </summary>
  public ICollection<ICollection<Uri>> SearchReferences {
    get {
      ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
      return this.innerIterator.SearchReferences;
    }
  }

  /// <summary>
  /// Populates array of search results with all search results
  /// collected in this iterator collection.
  /// </summary>
  /// <remarks>
  /// This method is useful if it is required to get all the result values
  /// collected by this iterator within one call. There can be situation when
  /// the search is not yet completed but the collection is already populated
  /// with the search results. This method only returns results collected so far.
  /// </remarks>
  public AdmSearchResult[] FetchAll()
  {
    ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
    return this.innerIterator.FetchAll();
  }

  /// <summary>
  /// Populates an array of search results with all search results
  /// collected in this iterator collection asynchronously.
  /// </summary>
  /// <remarks>
  /// This method is useful if it is required to get all the result values
  /// collected by this iterator within one call. There can be situation when
  /// the search is not yet completed but the collection is already populated
  /// with the search results. This method only returns results collected so far.
  /// </remarks>
  /// <returns>
  /// A task that represents the asynchronous fetch-all operation. The task result
  /// contains an array of <see cref="AdmSearchResult"/> instances resulting from the search.
  /// </returns>
  public Task<AdmSearchResult[]> FetchAllAsync()
  {
    ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
    return this.innerIterator.FetchAllAsync();
  }

  /// <summary>
  /// Moves the IEnumerator to the next element of the collection.
  /// </summary>
  /// <returns>
  /// <see langword="false" /> if there are no more elements in the collection, or
  /// <see langword="true" /> otherwise.
  /// </returns>
  public bool MoveNext()
  {
    ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
    return this.innerIterator.MoveNext();
  }

  /// <summary>
  /// Populates a page of search results with the next portion of collected
  /// search results.
  /// </summary>
  /// <returns>
  /// Array of the search results collected for the next page.
  /// </returns>
  public AdmSearchResult[] GetNextPage()
  {
    ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
    return this.innerIterator.GetNextPage();
  }

  /// <summary>
  /// Populates a page of search results asynchronously with the next portion of collected
  /// search results.
  /// </summary>
  /// <returns>
  /// A task that represents the asynchronous result fetch operation for the next page.
  /// The value of the TResult parameter of the task contains an array
  /// of the search results collected for the next page.
  /// </returns>
  public Task<AdmSearchResult[]> GetNextPageAsync()
  {
    ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
    return this.innerIterator.GetNextPageAsync();
  }

  /// <summary>
  /// Moves the IEnumerator to the previous element of the collection.
  /// </summary>
  /// <returns>
  /// <see langword="false" /> if there are no more elements in the collection, or
  /// <see langword="true" /> otherwise.
  /// </returns>
  public bool MovePrevious()
  {
    ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
    return this.innerIterator.MovePrevious();
  }

  /// <summary>
  /// Resets current iterator to initial state.
  /// </summary>
  public void Reset()
  {
    ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
    this.innerIterator.Reset();
  }

  /// <summary>
  /// Abandons retrieving search result.
  /// </summary>
  /// <remarks>
  /// Further attempts to move to the next element using the <see cref="MoveNext()" />
  /// method is generally speaking pointless.
  /// </remarks>
  public void AbandonSearch()
  {
    ExceptionHelper.ThrowIfObjectDisposed(this.disposed, this.GetType());
    this.innerIterator.AbandonSearch();
  }
  #endregion

  #region IDisposable Members

  /// <summary>
  /// Releases all resources used by this <see cref="SearchResultIteratorPipelined" />.
  /// </summary>
  public void Dispose()
  {
    // Finalization is suppressed because all cleanup is done in the managed branch. This type
    // declares no finalizer.
    this.Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Repeated calls are no-ops because the disposed flag is set before anything is released.
  /// </summary>
  private void Dispose(bool disposing)
  {
    if (!this.disposed) {
      // The flag is set first, so a dispose that throws still leaves the iterator marked disposed
      // and will not run again.
      this.disposed = true;

      if (disposing) {
        if (this.innerIterator != null) {
          this.innerIterator.Dispose();
          // The reference is cleared so that later access cannot reach a disposed inner iterator.
          // The disposed check also throws before such access happens.
          this.innerIterator = null;
        }
      }
    }
  }
  #endregion

  #region Private Fields

  private SearchResultIteratorImpl innerIterator;
  private bool disposed;
  #endregion
}
