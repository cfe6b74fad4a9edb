/*
 * Holds the settings of a directory search and fetches its results one page at a time, with
 * subclasses doing the retrieval. FetchNext and FetchNextAsync run the same sequence:
 * OnBeforeFetch, CreateResultBuilder, the abstract Fetch or FetchAsync, OnAfterFetch, and then
 * storing the builder's result as CurrentResult. Once a stored result reports IsSearchCompleted,
 * further fetch calls return false without fetching, until Reset clears that result. The base
 * CreateResultBuilder keeps one builder and resets it on every later fetch, so the builder only
 * ever holds the current page. ToSearchParameters and CopyTo copy the settings out again, to a new
 * SearchParameters object or to another source.
 */
namespace Daldalio.Adaxes.Adsi.Search;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;

using ADSI = Daldalio.Adaxes.Interop.Adsi;

internal abstract class SearchResultSource :
  ISearchResultSource, IDisposable
{
  #region Constructor / Destructor

  protected SearchResultSource(ClientContext clientContext)
  {
    this.clientContext = clientContext;
  }
  #endregion

  #region Internal methods

  protected ClientContext ClientContext => this.clientContext;

  protected SearchResultSourceSharedData SharedData => this.sharedData;

  /// <summary>
  /// Builds a new SearchParameters from the settings stored in this class. Property names are added
  /// one by one, so the result does not share this source's collection. Paging, virtual list view
  /// and other capability settings are not part of it.
  /// </summary>
  public SearchParameters ToSearchParameters()
  {
    SearchParameters searchParameters = new SearchParameters();
    searchParameters.BaseObjectPath = this.baseObjectPath;
    searchParameters.ClientTimeout = this.clientTimeout;
    searchParameters.DerefAlias = this.derefAlias;
    searchParameters.ExtendedDN = this.extendedDN;
    searchParameters.Criteria = this.criteria;
    searchParameters.PageSize = this.pageSize;
    foreach (string propertyToLoad in this.propertiesToLoad) {
      searchParameters.PropertiesToLoad.Add(propertyToLoad);
    }
    searchParameters.PropertyNamesOnly = this.propertyNamesOnly;
    searchParameters.ReferralChasing =
      this.ReferralChasing;
    searchParameters.SearchScope = this.searchScope;
    searchParameters.SecurityMasks = this.securityMasks;
    searchParameters.ServerTimeLimit = this.serverTimeLimit;
    searchParameters.SizeLimit = this.sizeLimit;
    searchParameters.Sort = this.sort;
    searchParameters.PreferredConnector = this.preferredConnector;
    return searchParameters;
  }
  #endregion

  #region Protected Methods
  /// <summary>
  /// Hook that runs before each fetch, ahead of CreateResultBuilder. The base version does nothing.
  /// </summary>
  protected virtual void OnBeforeFetch()
  {
  }

  /// <summary>
  /// Hook that runs after Fetch has filled the builder and before its result is taken.
  /// </summary>
  protected virtual void OnAfterFetch(SearchFetchingResultBuilder resultBuilder)
  {
  }

  /// <summary>
  /// Fills the builder with one page of results. Subclasses supply the actual retrieval.
  /// </summary>
  protected abstract void Fetch(SearchFetchingResultBuilder resultBuilder);

  protected abstract Task FetchAsync(SearchFetchingResultBuilder resultBuilder, CancellationToken cancellationToken);

  /// <summary>
  /// The first call creates the builder with the PageSize and SizeLimit current at that moment.
  /// Later calls only Reset it, so changing either value after the first fetch does not reach the
  /// builder.
  /// </summary>
  protected virtual SearchFetchingResultBuilder CreateResultBuilder()
  {
    if (this.currentResultBuilder == null) {
      this.currentResultBuilder = new SearchFetchingResultBuilder(
        this.pageSize,
        this.sizeLimit
      );
    }
    else {
      this.currentResultBuilder.Reset();
    }
    return this.currentResultBuilder;
  }

  /// <summary>
  /// Override point for releasing resources. The base holds none, and the public Dispose calls this
  /// with true.
  /// </summary>
  protected virtual void Dispose(bool disposing)
  {
  }

  /// <summary>
  /// Copies every search setting held here onto another source. The target's property list is
  /// cleared first, so it ends up with exactly this source's names and no duplicates.
  /// </summary>
  protected void CopyTo(ISearchResultSource targetSource)
  {
    targetSource.BaseObjectPath = this.baseObjectPath;
    targetSource.ClientTimeout = this.clientTimeout;
    targetSource.DerefAlias = this.derefAlias;
    targetSource.ExtendedDN = this.extendedDN;
    targetSource.Criteria = this.criteria;
    targetSource.PageSize = this.pageSize;
    targetSource.PropertiesToLoad.Clear();
    foreach (string propertyToLoad in this.propertiesToLoad) {
      targetSource.PropertiesToLoad.Add(propertyToLoad);
    }
    targetSource.PropertyNamesOnly = this.propertyNamesOnly;
    targetSource.ReferralChasing = this.referralChasing;
    targetSource.SearchScope = this.searchScope;
    targetSource.SecurityMasks = this.securityMasks;
    targetSource.ServerTimeLimit = this.serverTimeLimit;
    targetSource.SizeLimit = this.sizeLimit;
    targetSource.Sort = this.sort;
    targetSource.PreferredConnector = this.preferredConnector;
  }
  #endregion

  #region ISearchResultSource Members

  public AdsPath BaseObjectPath {
    get { return this.baseObjectPath; }
    set { this.baseObjectPath = value; }
  }

  ClientContext ISearchResultSource.ClientContext => this.ClientContext;

  public TimeSpan ClientTimeout {
    get { return this.clientTimeout; }
    set { this.clientTimeout = value; }
  }

  /// <summary>
  /// Throws InvalidOperationException before the first completed fetch and again after Reset.
  /// </summary>
  public SearchFetchingResult CurrentResult {
    get {
      if (this.currentResult == null) {
        throw new InvalidOperationException();
      }
      return this.currentResult;
    }
  }

  /// <summary>
  /// A null result, meaning no fetch yet or a fetch after Reset, lets the fetch go ahead. If Fetch
  /// throws, currentResult keeps the previous page.
  /// </summary>
  public bool FetchNext()
  {
    if (this.currentResult?.IsSearchCompleted == true) {
      return false;
    }

    this.OnBeforeFetch();
    var resultBuilder = this.CreateResultBuilder();
    this.Fetch(resultBuilder);
    this.OnAfterFetch(resultBuilder);
    this.currentResult = resultBuilder.GetResult();
    return true;
  }

  /// <summary>
  /// Same sequence as FetchNext. Only the fetch itself is awaited; the hooks run synchronously.
  /// </summary>
  public async Task<bool> FetchNextAsync(CancellationToken cancellationToken)
  {
    if (this.currentResult?.IsSearchCompleted == true) {
      return false;
    }

    this.OnBeforeFetch();
    var resultBuilder = this.CreateResultBuilder();
    await this.FetchAsync(resultBuilder, cancellationToken);
    this.OnAfterFetch(resultBuilder);
    this.currentResult = resultBuilder.GetResult();
    return true;
  }

  public ADS_DEREFENUM DerefAlias {
    get { return this.derefAlias; }
    set { this.derefAlias = value; }
  }

  public AdmExtendedDN ExtendedDN {
    get { return this.extendedDN; }
    set { this.extendedDN = value; }
  }

  public virtual Criteria Criteria {
    get { return this.criteria; }
    set { this.criteria = value; }
  }

  public int PageSize {
    get { return this.pageSize; }
    set { this.pageSize = value; }
  }

  /// <summary>
  /// Returns false unless a subclass overrides it.
  /// </summary>
  public virtual bool Pipelined => false;

  /// <summary>
  /// Exposes the live collection, so callers add names to it rather than replacing it.
  /// </summary>
  public StringCollection PropertiesToLoad => this.propertiesToLoad;

  public bool PropertyNamesOnly {
    get { return this.propertyNamesOnly; }
    set { this.propertyNamesOnly = value; }
  }

  public ADS_CHASE_REFERRALS_ENUM ReferralChasing {
    get => this.referralChasing;
    set => this.referralChasing = value;
  }

  public ADS_SCOPEENUM SearchScope {
    get { return this.searchScope; }
    set { this.searchScope = value; }
  }

  public ADS_SECURITY_INFO_ENUM SecurityMasks {
    get { return this.securityMasks; }
    set { this.securityMasks = value; }
  }

  public TimeSpan ServerTimeLimit {
    get { return this.serverTimeLimit; }
    set { this.serverTimeLimit = value; }
  }

  public int SizeLimit {
    get { return this.sizeLimit; }
    set { this.sizeLimit = value; }
  }

  public AdmSortOption Sort {
    get {
      return this.sort;
    }
    set {
      this.sort = value;
    }
  }

  /// <summary>
  /// Clears only the stored result, which makes CurrentResult throw and lets FetchNext run again.
  /// The settings and the builder are kept.
  /// </summary>
  public virtual void Reset()
  {
    this.currentResult = null;
  }

  /// <summary>
  /// Stores the object for subclasses to read through SharedData. Decorators also pass it on to
  /// their inner source.
  /// </summary>
  public virtual void SetSharedData(SearchResultSourceSharedData value)
  {
    this.sharedData = value;
  }

  public IDirectoryConnector PreferredConnector {
    get => this.preferredConnector;
    set => this.preferredConnector = value;
  }
  #endregion

  #region IDisposable Members

  public void Dispose()
  {
    this.Dispose(true);
    GC.SuppressFinalize(this);
  }
  #endregion

  #region Private Fields

  private readonly ClientContext clientContext;
  private AdsPath baseObjectPath;
  private TimeSpan clientTimeout;
  private ADS_DEREFENUM derefAlias;
  private AdmExtendedDN extendedDN;
  private Criteria criteria;
  private int pageSize;
  private readonly StringCollection propertiesToLoad = new StringCollection();
  private bool propertyNamesOnly;
  private ADS_CHASE_REFERRALS_ENUM referralChasing;
  private ADS_SCOPEENUM searchScope;
  private ADS_SECURITY_INFO_ENUM securityMasks;
  private TimeSpan serverTimeLimit;
  private int sizeLimit;
  private AdmSortOption sort;

  /// <summary>
  /// Result of the last completed fetch; null before the first fetch and after Reset.
  /// </summary>
  private SearchFetchingResult currentResult;
  /// <summary>
  /// Created lazily by CreateResultBuilder and reused for every page.
  /// </summary>
  private SearchFetchingResultBuilder currentResultBuilder;
  private IDirectoryConnector preferredConnector;
  private SearchResultSourceSharedData sharedData;
  #endregion
}
