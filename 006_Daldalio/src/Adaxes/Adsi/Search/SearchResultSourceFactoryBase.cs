/*
 * Builds a search result source from SearchParameters. CreateSource first validates the parameters
 * and gets a basic source from the subclass. Depending on paging, virtual list view and the
 * pipelined flag, it wraps that source in a paged, VLV or plain pipelined source. It then copies
 * the search settings onto the outermost source and joins the factory's ExtraCriteria into the
 * criteria. Attribute-scope, directory synchronization and tombstone options are set last, with
 * NotSupportedException when the source lacks the matching capability interface. On any exception,
 * the source built so far is disposed and the exception is rethrown.
 */
namespace Daldalio.Adaxes.Adsi.Search;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using System;
using System.Globalization;

internal abstract class SearchResultSourceFactoryBase : ISearchResultSourceFactory
{
  #region Protected Methods

  protected abstract ISearchResultSource CreateNonPipelinedSource(SearchParameters searchParameters,
    ClientContext clientContext);
  #endregion

  #region ISearchResultSourceFactory Members

  public Criteria ExtraCriteria {
    get => this.extraCriteria;
    set => this.extraCriteria = value;
  }

  /// <summary>
  /// clientContext may be null only when a non-pipelined source is requested.
  /// </summary>
  public virtual ISearchResultSource CreateSource(
    SearchParameters searchParameters,
    ClientContext clientContext,
    bool pipelined)
  {
    if (searchParameters == null) {
      throw new System.ArgumentNullException("searchParameters");
    }
    this.CheckSearchParameters(searchParameters);
    if (pipelined && clientContext == null) {
      throw new System.ArgumentNullException("clientContext");
    }
    ISearchResultSource source = null;
    try {
      source = this.CreateNonPipelinedSource(searchParameters, clientContext);
      // Paging requires a pipelined request and rules out a virtual list view. These checks run
      // after the basic source exists, so on failure the catch disposes it.
      if (searchParameters.PagingInfo != null) {
        if (searchParameters.VirtualListView != null) {
          throw new ArgumentException(
            AdsiStrings.ErrorPageAndVlvSearchParametersSpecified,
            "searchParameters"
          );
        }
        if (!pipelined) {
          throw new NotSupportedException(
            AdsiStrings.ErrorPageNonPipelinedSearchNotSupported);
        }
        source = new PagedPipelinedSearchResultSource(clientContext, source);
        ((IPagedSearchCapability)source).PagingInfo = searchParameters.PagingInfo;
      }
      else if (searchParameters.VirtualListView != null) {
        // Without pipelining, VLV works only if the basic source itself implements
        // IVlvSearchCapability; otherwise the check below throws.
        if (pipelined) {
          source = new VlvPipelinedSearchResultSource(clientContext, source);
        }
        if (!(source is IVlvSearchCapability)) {
          throw new NotSupportedException(
            AdsiStrings.ErrorVlvSearchNotSupported
          );
        }
        ((IVlvSearchCapability)source).VirtualListView = searchParameters.VirtualListView;
      }
      else if (pipelined) {
        // With no paging or VLV, a pipelined request still gets a wrapper, while a non-pipelined
        // one keeps the basic source.
        source = new PlainPipelinedSearchResultSource(clientContext, source);
      }

      // Settings are set on the outermost source, which is the wrapper when one was created.
      source.BaseObjectPath = searchParameters.BaseObjectPath;
      source.ClientTimeout = searchParameters.ClientTimeout;
      source.DerefAlias = searchParameters.DerefAlias;
      source.ExtendedDN = searchParameters.ExtendedDN;
      // The factory's ExtraCriteria is joined to the caller's criteria with And, so every search
      // built by this factory includes it.
      source.Criteria = searchParameters.Criteria.And(this.ExtraCriteria, true);
      source.PageSize = searchParameters.PageSize;
      foreach (string propertyToLoad in searchParameters.PropertiesToLoad) {
        source.PropertiesToLoad.Add(propertyToLoad);
      }
      source.PropertyNamesOnly = searchParameters.PropertyNamesOnly;
      source.ReferralChasing = searchParameters.ReferralChasing;
      source.SearchScope = searchParameters.SearchScope;
      source.SecurityMasks = searchParameters.SecurityMasks;
      source.ServerTimeLimit = searchParameters.ServerTimeLimit;
      source.SizeLimit = searchParameters.SizeLimit;
      source.Sort = searchParameters.Sort;
      source.PreferredConnector = searchParameters.PreferredConnector;

      // Capability checks look at the outermost source, so a wrapper must implement the interface
      // itself.
      if (!string.IsNullOrEmpty(searchParameters.AttributeScopeQuery)) {
        if (!(source is IAttributeScopeSearchCapability)) {
          throw new NotSupportedException(AdsiStrings.AttributeScopedQueryNotSupported);
        }
        ((IAttributeScopeSearchCapability)source).AttributeScopeQuery =
          searchParameters.AttributeScopeQuery;
      }
      if (searchParameters.DirectorySynchronization != null) {
        if (!(source is IDirectorySynchronizationCapability)) {
          throw new NotSupportedException(
            AdsiStrings.DirSyncSearchNotSupported);
        }
        ((IDirectorySynchronizationCapability)source).DirectorySynchronization =
          searchParameters.DirectorySynchronization;
      }

      if (searchParameters.Tombstone) {
        if (!(source is ITombstoneSearchCapability)) {
          throw new NotSupportedException(AdsiStrings.ErrorTombstoneSearchNotSupported);
        }
        ((ITombstoneSearchCapability)source).Tombstone = true;
      }
    }
    catch (Exception) {
      // Only the outermost source built so far is disposed here, and then the original exception
      // is rethrown.
      if (source != null) {
        if (source is IDisposable disposableSource) {
          disposableSource.Dispose();
        }
      }
      throw;
    }
    return source;
  }
  #endregion

  /// <summary>
  /// Rejects asynchronous searches, namespace-root or schema bases, base paths without a server,
  /// attribute-scope queries outside base scope, directory synchronization outside subtree scope, a
  /// sort without a property name, and VLV without a sort.
  /// </summary>
  protected virtual void CheckSearchParameters(SearchParameters searchParameters)
  {
    if (searchParameters == null) {
      throw new System.ArgumentNullException("searchParameters");
    }
    if (searchParameters.Asynchronous) {
      throw new NotSupportedException(
        AdsiStrings.ErrorAsynchronousSearchIsNotSupported);
    }
    if (searchParameters.BaseObjectPath != null) {
      bool wrongPathType =
        searchParameters.BaseObjectPath.PathType == AdsPathType.NamespaceRoot ||
        searchParameters.BaseObjectPath.PathType == AdsPathType.Schema;
      if (wrongPathType) {
        throw new InvalidSearchBaseException(
          string.Format(CultureInfo.CurrentCulture,
          AdsiStrings.ErrorSearchAdsPathTypeInvalidTemplate,
          searchParameters.BaseObjectPath.PathType));
      }
      if (searchParameters.BaseObjectPath.Server == null) {
        throw new InvalidSearchBaseException(AdsiStrings.ErrorSearchAdsPathServerless);
      }
    }
    if (!string.IsNullOrEmpty(searchParameters.AttributeScopeQuery) &&
        searchParameters.SearchScope != ADS_SCOPEENUM.ADS_SCOPE_BASE) {
      throw new ArgumentException(
        AdsiStrings.ErrorInvalidScopeForASQ,
        "searchParameters"
      );
    }
    if (searchParameters.DirectorySynchronization != null &&
      searchParameters.SearchScope != ADS_SCOPEENUM.ADS_SCOPE_SUBTREE) {
      throw new ArgumentException(
        AdsiStrings.ErrorInvalidScopeForDirSyncSearch,
        "searchParameters"
      );
    }
    // This changes the caller's parameters. For example, PageSize 100 with referral chasing
    // enabled becomes ADS_CHASE_REFERRALS_NEVER, and CreateSource then copies that value onto the
    // source.
    if (searchParameters.PageSize != 0) {
      searchParameters.ReferralChasing =
        ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
    }
    if (searchParameters.Sort != null && string.IsNullOrEmpty(searchParameters.Sort.PropertyName)) {
      throw new ArgumentException(
        AdsiStrings.ErrorSortPropertyIsNotSpecified,
        "searchParameters");
    }
    if (searchParameters.VirtualListView != null && searchParameters.Sort == null) {
      throw new ArgumentException(
        AdsiStrings.ErrorSortKeyNotSpecifiedForVlvSearch,
        "searchParameters");
    }
  }

  private Criteria extraCriteria;
}
