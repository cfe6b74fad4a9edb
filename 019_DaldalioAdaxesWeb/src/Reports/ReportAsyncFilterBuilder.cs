using System;
using Daldalio.Adaxes.Web.Apm;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.Reports {
  /// <summary>
  /// Base filter builder for report filters builders.
  /// </summary>
  public abstract class ReportAsyncFilterBuilder : AsyncFilterBuilder {
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="ReportAsyncFilterBuilder"/> class.
    /// </summary>
    /// <param name="baseObjectPath">
    /// The base object ADsPath.
    /// </param>
    /// <param name="context">
    /// WEB context.
    /// </param>
    protected ReportAsyncFilterBuilder(string baseObjectPath, IHttpContext context) {
      if (context == null) {
        throw new ArgumentNullException("context");
      }

      this.baseObjectPath = baseObjectPath;
      // The context is wrapped here so that the worker thread uses this wrapper rather than the
      // caller's context directly.
      this.context = new CollectHttpContext(context);
    }
    #endregion

    #region AsyncFilterBuilder Membmers
    /// <summary>
    /// Begins building filter.
    /// </summary>
    /// <param name="callback">
    /// AsyncCallback delegate.
    /// </param>
    /// <param name="state">
    /// User defined state object.
    /// </param>
    /// <returns>
    /// AsyncResult object.
    /// </returns>
    public override IAsyncResult BeginBuildFilter(AsyncCallback callback, object state) {
      // Only one build may be started per instance; a second BeginBuildFilter throws even after
      // the first has completed.
      if (currentAsyncResult != null) {
        throw new InvalidOperationException();
      }

      // The result object must exist before the work item is queued, because the worker completes
      // it and may run at once.
      currentAsyncResult = new AsyncResult<string>(callback, state);
      ThreadPoolHelper.QueueThreadPoolWorkItem(BuildSearchFilterAsync, null);

      return currentAsyncResult;
    }

    /// <summary>
    /// Ends building filter.
    /// </summary>
    /// <param name="asyncResult">
    /// AsyncResult object.
    /// </param>
    /// <returns>
    /// Built filter in the form of a string.
    /// </returns>
    public override string EndBuildFilter(IAsyncResult asyncResult) {
      if (asyncResult == null) {
        throw new ArgumentNullException("asyncResult");
      }
      // Only the result returned by this instance's BeginBuildFilter is accepted.
      if (!object.ReferenceEquals(currentAsyncResult, asyncResult)) {
        throw new InvalidOperationException();
      }

      // Blocks until the worker completes the result; an exception caught on the worker is
      // surfaced to the caller here.
      return currentAsyncResult.EndInvoke();
    }

    /// <summary>
    /// Begin building search filter.
    /// </summary>
    protected abstract void BuildSearchFilterAsync();
    #endregion

    #region Properties
    /// <summary>
    /// Gets the base object's AdsPath for report filter.
    /// </summary>
    protected string BaseObjectPath {
      get {
        return baseObjectPath;
      }
    }

    /// <summary>
    /// Gets the current AsyncResult.
    /// </summary>
    protected AsyncResult<string> CurrentAsyncResult {
      get {
        return currentAsyncResult;
      }
    }

    /// <summary>
    /// Gets a flag indicating whether search is performed in all domains.
    /// </summary>
    protected bool IsSearchPerformedInAllDomains {
      get {
        // A null or empty path, or the exact root ADsPath compared ordinally, means the report
        // spans every managed domain.
        return string.IsNullOrEmpty(BaseObjectPath) ||
          StringComparer.Ordinal.Equals(DirectoryObjectSearcher.RootAdsPath.ToString(), BaseObjectPath);
      }
    }

        /// <summary>
        /// Gets an object that provides access to the HTTP Context.
        /// </summary>
        public IHttpContext Context {
        get {
            return context;
        }
    }
    #endregion

    #region Private members
    /// <summary>
    /// Thread-pool entry point. Subclasses complete the result on success; any exception is stored
    /// in the result instead, so EndBuildFilter never waits forever.
    /// </summary>
    private void BuildSearchFilterAsync(object state) {
      try {
        BuildSearchFilterAsync();
      } catch (Exception ex) {
        currentAsyncResult.SetAsCompleted(ex, false);
      }
    }

    private string baseObjectPath;
    private IHttpContext context;
    private AsyncResult<string> currentAsyncResult;
    #endregion
  }
}
