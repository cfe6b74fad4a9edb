/*
 * Wraps an inner search result source for subclasses that add results in FetchCore. On the first
 * fetch, this source's settings are copied into the inner source. Each fetch first drains results
 * queued from the previous page, then calls FetchCore only if the page still has room and the size
 * limit is not exceeded. Shared data and disposal are passed on to the inner source.
 */
namespace Daldalio.Adaxes.Adsi.Search;

using Daldalio.Adaxes.Adsi;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

internal abstract class SearchResultSourceDecorator : SearchResultSource
{
  #region Constructor
  protected SearchResultSourceDecorator(
  ClientContext clientContext,
  ISearchResultSource innerSource)
  : base(clientContext)
  {
    this.innerSource = innerSource;
  }
  #endregion

  #region Protected Members

  /// <summary>
  /// Passes the same shared data object down, so every source in a chain of decorators sees one
  /// instance.
  /// </summary>
  public override void SetSharedData(SearchResultSourceSharedData value)
  {
    base.SetSharedData(value);
    this.InnerSource.SetSharedData(value);
  }

  /// <summary>
  /// InitInnerSource sets the flag before copying, so the catch clears it again and the next fetch
  /// retries the initialization after a failure.
  /// </summary>
  protected override void OnBeforeFetch()
  {
    base.OnBeforeFetch();
    if (!this.isInnerSourceInitialized) {
      try {
        this.InitInnerSource();
      }
      catch (Exception) {
        this.isInnerSourceInitialized = false;
        throw;
      }
    }
  }

  /// <summary>
  /// Queued results go first to keep their order. If they fill the page or reach the size limit,
  /// FetchCore is skipped for this page.
  /// </summary>
  protected override void Fetch(SearchFetchingResultBuilder resultBuilder)
  {
    this.AddResidueItemsToResult(resultBuilder);
    if (resultBuilder.IsPageFull || resultBuilder.IsSizeLimitExceeded) {
      return;
    }
    this.FetchCore(resultBuilder);
  }

  /// <summary>
  /// Returns an already completed task when the queued results alone fill the page.
  /// </summary>
  protected override Task FetchAsync(SearchFetchingResultBuilder resultBuilder, CancellationToken cancellationToken)
  {
    this.AddResidueItemsToResult(resultBuilder);
    if (resultBuilder.IsPageFull || resultBuilder.IsSizeLimitExceeded) {
      return Task.FromResult(0);
    }
    return this.FetchCoreAsync(resultBuilder, cancellationToken);
  }

  protected abstract void FetchCore(SearchFetchingResultBuilder resultBuilder);

  protected abstract Task FetchCoreAsync(SearchFetchingResultBuilder resultBuilder, CancellationToken cancellationToken);

  /// <summary>
  /// Disposes the inner source if it is disposable and drops the reference, so a second call does
  /// nothing to it.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    base.Dispose(disposing);

    if (disposing && this.innerSource != null) {
      if (this.innerSource is IDisposable disposableInnerSource) {
        disposableInnerSource.Dispose();
      }
      this.innerSource = null;
    }
  }

  protected ISearchResultSource InnerSource => this.innerSource;

  protected void AddResidueItem(AdmSearchResult searchResult)
  {
    this.residueItems.Enqueue(searchResult);
  }

  /// <summary>
  /// Stops adding at the size limit. Once the page is full, further items are queued for the next
  /// fetch instead of being added.
  /// </summary>
  protected void AddSearchResults(
    ICollection<AdmSearchResult> searchResults,
    SearchFetchingResultBuilder resultBuilder)
  {
    foreach (AdmSearchResult searchResult in searchResults) {
      this.AddSearchResult(searchResult, resultBuilder);
      if (resultBuilder.IsSizeLimitExceeded) {
        break;
      }
    }
  }

  protected void AddSearchResult(
    AdmSearchResult searchResult,
    SearchFetchingResultBuilder resultBuilder)
  {
    if (resultBuilder.IsPageFull) {
      this.AddResidueItem(searchResult);
    }
    else {
      resultBuilder.AddSearchResult(searchResult);
    }
  }

  /// <summary>
  /// Copies the settings, including PropertiesToLoad, into the inner source at most once per
  /// successful initialization.
  /// </summary>
  protected virtual void InitInnerSource()
  {
    if (this.isInnerSourceInitialized) {
      return;
    }
    this.isInnerSourceInitialized = true;
    this.CopyTo(this.innerSource);
  }

  #endregion

  #region Private Members

  /// <summary>
  /// Checks for room before each dequeue, so no item is taken off the queue unless it can be added.
  /// </summary>
  private void AddResidueItemsToResult(SearchFetchingResultBuilder resultBuilder)
  {
    while (this.residueItems.Count > 0) {
      if (resultBuilder.IsPageFull || resultBuilder.IsSizeLimitExceeded) {
        return;
      }
      AdmSearchResult residueItem = this.residueItems.Dequeue();
      resultBuilder.AddSearchResult(residueItem);
    }
  }
  #endregion

  #region Private Fields
  /// <summary>
  /// Results that came in while the page was full; they are added at the start of the next fetch.
  /// </summary>
  private readonly Queue<AdmSearchResult> residueItems = new Queue<AdmSearchResult>();
  private ISearchResultSource innerSource;
  private bool isInnerSourceInitialized;
  #endregion
}
