/*
 * Wraps the reports root directory object and answers report queries. It creates report documents,
 * finds reports, overviews and scheduled tasks by ID, and reads the allowed-ID sets and the pinned
 * reports. Each capability comes from casting AdmTop to a different interface. The two tree
 * methods share one path: they build an LDAP AND filter, search below a well-known container, and
 * pair each hit's info with its DN. BuildTree then nests those pairs into ReportItemsGroup objects
 * by parent DN, and a recursive sort orders every level by name. Single lookups request no
 * attributes and load the found object through the context's object provider.
 */
namespace Daldalio.Adaxes.Web.Common.Reports {
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Threading.Tasks;
	using Daldalio.Adaxes.Adsi;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Interop.Adsi.Reports;
	using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
	using Daldalio.Adaxes.Ldap;
	using Daldalio.Adaxes.Utils;
	using Daldalio.Adaxes.Web.Common.Directory;
	using Daldalio.Adaxes.Web.Common.Directory.Search;
	using Daldalio.Adaxes.Web.Common.Reports.Documents;

	/// <summary>
	/// Directory wrapper that combines document creation, report and overview lookup,
	/// scheduled-task queries, allowed-ID checks and pinned reports on top of the wrapped root
	/// object.
	/// </summary>
	public class AdmReportsRootContainerWrapper
		: AdmTopWrapper, IReportDocumentFactory, IReportQueries, IReportOverviewQueries, IReportScheduledTaskQueries,
		    IAdmAllowedReportOpsWrapper, IAdmPinnedReportsOpsWrapper {

		/// <summary>
		/// Delegate called with a CreateReportDocumentParams to turn a raw document into an
		/// IReportDocument; it is required and null is rejected in the constructor.
		/// </summary>
		private ReportDocumentCreator documentFactory;

		/// <summary>
		/// Converts search results, raw pinned reports and raw report arguments into ReportInfo and
		/// ReportArguments values.
		/// </summary>
		private IReportConvert reportConvert;

		public AdmReportsRootContainerWrapper(
				IAdmTop admTop, AdmTopWrapperContext context, ReportDocumentCreator documentFactory,
				IReportConvert reportConvert)
			: base(admTop, context) {

			if (documentFactory == null) {
				throw new ArgumentNullException("documentFactory");
			}
			if (reportConvert == null) {
				throw new ArgumentNullException("reportConvert");
			}

			this.documentFactory = documentFactory;
			this.reportConvert = reportConvert;
		}

		/// <summary>
		/// Creates a document that has only a title and no report: the raw document is built with a
		/// null IAdmReport. ADM_REPORTDOCUMENT_NONE and a null or empty title are rejected before
		/// anything is created.
		/// </summary>
		public IReportDocument CreateDocument(ADM_REPORTDOCUMENTTYPE_ENUM documentType, string title) {
			if (documentType == ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENT_NONE) {
				throw new ArgumentOutOfRangeException("documentType");
			}
			ExceptionHelper.ThrowIfNullOrEmpty(title, "title");

			var documentFactory = new CreateReportDocumentParams(
					((IAdmReportDocumentFactory) AdmTop).CreateDocument(documentType, (IAdmReport) null), title);

			return this.documentFactory(documentFactory);
		}

		/// <summary>
		/// Creates a document bound to a report and its arguments, passing the report's wrapped raw
		/// object to the raw factory. Unlike the title-only overload, customTitle is not checked
		/// and is passed on as given.
		/// </summary>
		public IReportDocument CreateDocument(ADM_REPORTDOCUMENTTYPE_ENUM documentType,
				IAdmReportWrapper report, ReportArguments reportArguments, string customTitle) {

			if (documentType == ADM_REPORTDOCUMENTTYPE_ENUM.ADM_REPORTDOCUMENT_NONE) {
				throw new ArgumentOutOfRangeException("documentType");
			}
			if (report == null) {
				throw new ArgumentNullException("report");
			}
			if (reportArguments == null) {
				throw new ArgumentNullException("reportArguments");
			}

			var documentFactory = new CreateReportDocumentParams(
					((IAdmReportDocumentFactory) AdmTop).CreateDocument(documentType, (IAdmReport) report.GetWrappedObject()),
					report, reportArguments, customTitle);

			return this.documentFactory(documentFactory);
		}

		public IDirectoryChangesTracker GetReportsChangesTracker() {
			return new DirectoryChangesTracker(((IAdmReportsTrackChangesOps)this.AdmTop).GetReportChangesTracker());
		}

		/// <summary>
		/// Looks up several reports in one search. A missing ID simply has no entry in the result,
		/// and an empty input returns an empty dictionary without searching.
		/// </summary>
		public IDictionary<Guid, ReportInfo> GetReports(ICollection<Guid> reportIds, FetchReportInfoOptions fetchInfoOptions) {
			if( reportIds == null) {
				throw new ArgumentNullException("reportIds");
			}
			var result = new Dictionary<Guid, ReportInfo>(reportIds.Count);
			if (reportIds.Count == 0) {
				return result;
			}
			// Matches any of the requested IDs, for example (|(adm-ObjectID=a)(adm-ObjectID=b))
			// for two IDs.
			var idsFilter = FilterBuilder.CreateOrred("adm-ObjectID", reportIds);
			var foundReports = this.FindReports(idsFilter, fetchInfoOptions);
			foreach (var item in foundReports) {
				// Keeps the first hit when the search returns the same ID twice, so Add cannot
				// throw on a duplicate key.
				if (!result.ContainsKey(item.InfoItem.Id)) {
					result.Add(item.InfoItem.Id, item.InfoItem);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns every matching report nested by its folder path under the reports container,
		/// each level sorted by name. An empty root group means nothing matched or nothing is
		/// allowed.
		/// </summary>
		public ReportItemsGroup<ReportInfo> GetReportsTree(bool skipDenied, bool skipDisabled, FetchReportInfoOptions fetchInfoOptions) {
			var rootGroup = new ReportItemsGroup<ReportInfo>(null);
			var filterBuilder = new StringBuilder();
			filterBuilder.Append("(&");
			filterBuilder.Append(FilterBuilder.CreateObjectTypeFilter("adm-Report"));
			if (skipDenied) {
				// When no report is allowed, returns the empty root at once instead of searching
				// with an empty OR clause.
				var allowedIds = this.GetAllowedReportIds();
				if (allowedIds.Count == 0) {
					return rootGroup;
				}
				filterBuilder.Append(FilterBuilder.CreateOrred("adm-ObjectID", allowedIds));
			}
			if (skipDisabled) {
				// Excludes only objects whose adm-Enabled is FALSE; objects without that attribute
				// still match.
				filterBuilder.Append(FilterBuilder.CreateNegation(FilterBuilder.Create("adm-Enabled", "FALSE")));
			}
			filterBuilder.Append(")");
			var buildInfoItems = this.FindReports(filterBuilder.ToString(), fetchInfoOptions);
			if (buildInfoItems.Count == 0) {
				return rootGroup;
			}

			// Items located directly in this container land in rootGroup itself, and deeper items
			// go into subgroups.
			var reportsRootDN = this.Context.ObjectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.Reports);
			BuildTree(rootGroup, reportsRootDN, buildInfoItems);
			SortReports(rootGroup);

			return rootGroup;
		}

		/// <summary>
		/// Throws DirectoryObjectNotFoundException (raised in FindSingleObjectById) when no report
		/// under the reports container has this ID.
		/// </summary>
		public IAdmReportWrapper GetReport(Guid reportId) {
			var reportsContainer = this.Context.ObjectProvider.GetWellKnownObjectFast(WellKnownDirectoryObject.Reports);
			return (IAdmReportWrapper) this.FindSingleObjectById(reportId, "adm-Report", reportsContainer);
		}

		/// <summary>
		/// Same steps as GetReportsTree, but for overview objects, the allowed-overview ID set and
		/// the overviews container.
		/// </summary>
		public ReportItemsGroup<ReportOverviewInfo> GetOverviewsTree(bool skipDenied, bool skipDisabled, FetchReportOverviewInfoOptions fetchInfoOptions) {
			var rootGroup = new ReportItemsGroup<ReportOverviewInfo>(null);
			var filterBuilder = new StringBuilder();
			filterBuilder.Append("(&");
			filterBuilder.Append(FilterBuilder.CreateObjectTypeFilter("adm-ReportOverview"));
			if (skipDenied) {
				var allowedIds = this.GetAllowedOverviewIds();
				if (allowedIds.Count == 0) {
					return rootGroup;
				}
				filterBuilder.Append(FilterBuilder.CreateOrred("adm-ObjectID", allowedIds));
			}
			if (skipDisabled) {
				filterBuilder.Append(FilterBuilder.CreateNegation(FilterBuilder.Create("adm-Enabled", "FALSE")));
			}
			filterBuilder.Append(")");
			var buildInfoItems = this.FindOverviews(filterBuilder.ToString(), fetchInfoOptions);
			if (buildInfoItems.Count == 0) {
				return rootGroup;
			}

			var overviewsRootDN = this.Context.ObjectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.ReportOverviews);
			BuildTree(rootGroup, overviewsRootDN, buildInfoItems);
			SortOverviews(rootGroup);

			return rootGroup;
		}

		public IAdmReportOverviewWrapper GetOverview(Guid overviewId) {
			var overviewsContainer = this.Context.ObjectProvider.GetWellKnownObjectFast(WellKnownDirectoryObject.ReportOverviews);
			return (IAdmReportOverviewWrapper) this.FindSingleObjectById(overviewId, "adm-ReportOverview", overviewsContainer);
		}

		/// <summary>
		/// Runs GetAllScheduledTasks asynchronously through the delegate's BeginInvoke. The
		/// callback completes the returned task with the array, or faults it with any exception
		/// that EndInvoke rethrows.
		/// </summary>
		public Task<IAdmReportScheduledTaskWrapper[]> GetScheduledTasksAsync() {
			Context.Logger.Trace("Enter {0}", "AdmReportsRootContainerWrapper.GetScheduredTasksAsync");

			var taskCompletion = new TaskCompletionSource<IAdmReportScheduledTaskWrapper[]>();
			Func<object> getScheduledReportsFn = GetAllScheduledTasks;
			// EndInvoke must be called inside the callback so that an exception thrown by the
			// search reaches the catch block and becomes the task's fault.
			getScheduledReportsFn.BeginInvoke(ar => {
				try {
					var result = (IAdmReportScheduledTaskWrapper[])getScheduledReportsFn.EndInvoke(ar);
					Context.Logger.Trace("End {0} (Success)", "AdmReportsRootContainerWrapper.GetScheduredTasksAsync");
					taskCompletion.SetResult(result);
				}
				catch (Exception e) {
					Context.Logger.Trace("End {0} (Error: {1})", "AdmReportsRootContainerWrapper.GetScheduredTasksAsync", e.Message);
					taskCompletion.SetException(e);
				}
			}, null);
			return taskCompletion.Task;
		}

		/// <summary>
		/// Runs GetScheduledTask on the same asynchronous pattern, passing taskId through
		/// BeginInvoke.
		/// </summary>
		public Task<IAdmReportScheduledTaskWrapper> GetScheduledTaskAsync(Guid taskId) {
			Context.Logger.Trace("Enter {0}", "AdmReportsRootContainerWrapper.GetScheduredTaskAsync");

			var taskCompletion = new TaskCompletionSource<IAdmReportScheduledTaskWrapper>();

			Func<Guid, object> getScheduledReportsFn = GetScheduledTask;
			getScheduledReportsFn.BeginInvoke(taskId, ar => {
				try {
					var result = (IAdmReportScheduledTaskWrapper) getScheduledReportsFn.EndInvoke(ar);
					Context.Logger.Trace("End {0} (Success)", "AdmReportsRootContainerWrapper.GetScheduredTaskAsync");
					taskCompletion.SetResult(result);
				}
				catch (Exception e) {
					Context.Logger.Trace("End {0} (Error: {1})", "AdmReportsRootContainerWrapper.GetScheduredTaskAsync", e.Message);
					taskCompletion.SetException(e);
				}
			}, null);

			return taskCompletion.Task;
		}

		/// <summary>
		/// Asks the wrapped object for the IDs the caller may see and converts each one to a Guid.
		/// The HashSet drops repeats, and failures are rethrown after NormalizeException.
		/// </summary>
		public HashSet<Guid> GetAllowedReportIds() {
			Context.Logger.Trace("Enter {0}", "AdmReportsRootContainerWrapper.GetAllowedReportIds");

			var wrappedObject = (IAdmAllowedReportOps) this.AdmTop;
			try {
				var guids = wrappedObject.GetAllowedReportIDs();
				var resultList = new HashSet<Guid>();
				foreach (var guid in guids) {
					resultList.Add(new Guid(guid));
				}

				Context.Logger.Trace("End {0} (Success)", "AdmReportsRootContainerWrapper.GetAllowedReportIds");
				return resultList;
			}
			catch (Exception ex) {
				Context.Logger.Trace("End {0} (Error: {1})", "AdmReportsRootContainerWrapper.GetAllowedReportIds", ex.Message);
				throw Context.AdsiConvert.NormalizeException(ex);
			}
		}

		/// <summary>
		/// Mirror of GetAllowedReportIds for overview IDs, with the same logging and exception
		/// normalization.
		/// </summary>
		public HashSet<Guid> GetAllowedOverviewIds() {
			Context.Logger.Trace("Enter {0}", "AdmReportsRootContainerWrapper.GetAllowedOverviewIds");

			var wrappedObject = (IAdmAllowedReportOps) this.AdmTop;
			try {
				var guids = wrappedObject.GetAllowedOverviewIDs();
				var resultList = new HashSet<Guid>();
				foreach (var guid in guids) {
					resultList.Add(new Guid(guid));
				}

				Context.Logger.Trace("End {0} (Success)", "AdmReportsRootContainerWrapper.GetAllowedOverviewIds");
				return resultList;
			}
			catch (Exception ex) {
				Context.Logger.Trace("End {0} (Error: {1})", "AdmReportsRootContainerWrapper.GetAllowedOverviewIds", ex.Message);
				throw Context.AdsiConvert.NormalizeException(ex);
			}
		}

		/// <summary>
		/// Converts each raw pinned report into a PinnedReport. A null raw result gives an empty
		/// array, and the output keeps the raw order.
		/// </summary>
		public PinnedReport[] GetPinnedReports() {
			IAdmPinnedReportsOps wrappedObject = (IAdmPinnedReportsOps)this.AdmTop;
			IAdmPinnedReport[] wrappedResult;
			try {
				this.Context.Logger.Trace("Enter {0}", "IAdmPinnedReportsOps.GetPinnedReports");
				wrappedResult = wrappedObject.GetPinnedReports();
				this.Context.Logger.Trace("Exit {0}", "IAdmPinnedReportsOps.GetPinnedReports");
			}
			catch (Exception ex) {
				// Unlike the allowed-ID methods, the whole exception object is logged here, not
				// just its message.
				this.Context.Logger.Trace("Exit {0}. Exception {1}", "IAdmPinnedReportsOps.GetPinnedReports", ex);
				throw this.Context.AdsiConvert.NormalizeException(ex);
			}

			if (wrappedResult == null) {
				return new PinnedReport[0];
			}

			var result = new PinnedReport[wrappedResult.Length];
			for (int i = 0; i < wrappedResult.Length; ++i) {
				IAdmPinnedReport currentWrapped = wrappedResult[i];

				// The null second argument is passed through to CreateReportInfo for every pinned
				// report.
				ReportInfo report = this.reportConvert.CreateReportInfo(currentWrapped.Report, null);

				string displayName = currentWrapped.DisplayName;
				// A pin without its own display name shows the report's name instead.
				if (String.IsNullOrEmpty(displayName)) {
					displayName = report.Name;
				}

				ReportArguments reportArguments = null;
				IAdmReportArguments rawArguments = currentWrapped.ReportArguments;
				// Pins saved without arguments keep a null ReportArguments.
				if (rawArguments != null) {
					reportArguments = this.reportConvert.FromRawArguments(rawArguments, false);
				}

				var current = new PinnedReport(displayName, report, reportArguments);
				result[i] = current;
			}

			return result;
		}

		/// <summary>
		/// Searches the reports container with the given filter. For FetchReportInfoOptions.Id it
		/// requests four attributes and builds ReportInfo straight from each result. For any other
		/// option it requests no attributes ("1.1") and loads every report object to ask it for its
		/// info.
		/// </summary>
		private List<BuildInfoItem<ReportInfo>> FindReports(string filter, FetchReportInfoOptions fetchInfoOptions) {
			var searcher = this.Context.ObjectProvider.GetWellKnownObjectFast(WellKnownDirectoryObject.Reports).FindChildObject(true);
			searcher.SearchFilter = filter;
			string[] attributes;
			if (fetchInfoOptions == FetchReportInfoOptions.Id) {
				attributes = new string[] { "adm-ObjectID", "adm-Enabled", "objectGuid", "uSNChanged" };
			}
			else {
				attributes = new[] { "1.1" };
			}
			var searchResults = searcher.ExecuteAsSearchResults(attributes);
			var infoItems = new List<BuildInfoItem<ReportInfo>>(searchResults.Length);
			foreach (var result in searchResults) {
				ReportInfo infoItem = null;
				if (fetchInfoOptions == FetchReportInfoOptions.Id) {
					infoItem = this.reportConvert.CreateReportInfo(result);
					// Results that the converter cannot turn into a ReportInfo are left out of the
					// list.
					if (infoItem == null) {
						continue;
					}
				}
				else {
					// This path costs one object load per search hit, in exchange for info built
					// by the report itself with the requested options.
					var itemKey = new DNDirectoryObjectKey(result.AdsPath.DN);
					var report = (IAdmReportWrapper)this.Context.ObjectProvider.GetObject(itemKey);
					infoItem = report.GetReportInfo(fetchInfoOptions);
				}
				var buildInfoItem = new BuildInfoItem<ReportInfo>(infoItem, result.AdsPath.DN);
				infoItems.Add(buildInfoItem);
			}
			return infoItems;
		}

		/// <summary>
		/// Overview counterpart of FindReports: the Id option reads only adm-ObjectID and uses the
		/// result's name, while other options load each overview object.
		/// </summary>
		private List<BuildInfoItem<ReportOverviewInfo>> FindOverviews(string filter, FetchReportOverviewInfoOptions fetchInfoOptions) {
			var searcher = this.Context.ObjectProvider.GetWellKnownObjectFast(WellKnownDirectoryObject.ReportOverviews).FindChildObject(true);
			searcher.SearchFilter = filter;
			string[] attributes;
			if (fetchInfoOptions == FetchReportOverviewInfoOptions.Id) {
				attributes = new string[] { "adm-ObjectID" };
			}
			else {
				attributes = new string[] { "1.1" };
			}
			var searchResults = searcher.ExecuteAsSearchResults(attributes);
			var infoItems = new List<BuildInfoItem<ReportOverviewInfo>>(searchResults.Length);
			foreach (var result in searchResults) {
				ReportOverviewInfo infoItem;
				if (fetchInfoOptions == FetchReportOverviewInfoOptions.Id) {
					// Overviews without adm-ObjectID are skipped, because the ID is built from
					// that attribute's byte array.
					if (!result.Properties.Contains("adm-ObjectID")) {
						continue;
					}
					var idData = (byte[]) result.Properties["adm-ObjectID"].Value;
					var id = new Guid(idData);
					var name = result.Name;
					infoItem = new ReportOverviewInfo(id, name);
				}
				else {
					var itemKey = new DNDirectoryObjectKey(result.AdsPath.DN);
					var overview = (IAdmReportOverviewWrapper) this.Context.ObjectProvider.GetObject(itemKey);
					infoItem = overview.GetOverviewInfo(fetchInfoOptions);
				}
				var buildInfoItem = new BuildInfoItem<ReportOverviewInfo>(infoItem, result.AdsPath.DN);
				infoItems.Add(buildInfoItem);
			}
			return infoItems;
		}

		/// <summary>
		/// Sorts subgroups, then items, by name with a case-insensitive ordinal comparison,
		/// recursing into each subgroup so every level is ordered.
		/// </summary>
		private static void SortReports(ReportItemsGroup<ReportInfo> reportGroup) {
			reportGroup.Groups.Sort(
					(group1, group2) => StringComparer.OrdinalIgnoreCase.Compare(group1.Name, group2.Name));
			foreach (var group in reportGroup.Groups) {
				SortReports(group);
			}

			reportGroup.Items.Sort(
					(item1, item2) => StringComparer.OrdinalIgnoreCase.Compare(item1.Name, item2.Name));
		}

		private static void SortOverviews(ReportItemsGroup<ReportOverviewInfo> overviewGroup) {
			overviewGroup.Groups.Sort(
					(group1, group2) => StringComparer.OrdinalIgnoreCase.Compare(group1.Name, group2.Name));
			foreach (var group in overviewGroup.Groups) {
				SortOverviews(group);
			}

			overviewGroup.Items.Sort(
					(item1, item2) => StringComparer.OrdinalIgnoreCase.Compare(item1.Name, item2.Name));
		}

		/// <summary>
		/// Nests items by parent DN, creating any missing groups along the way. Example with root
		/// "CN=R,DC=x" and an item "CN=A,CN=G2,CN=G1,CN=R,DC=x": G2 is created, then the loop
		/// creates G1 and adds G2 to it, then finds R and adds G1 to R, and A goes into G2. A later
		/// item under G2 reuses the mapped group. Each item DN must lie below rootGroupDN so the
		/// upward walk reaches a mapped DN.
		/// </summary>
		private static void BuildTree<T>(ReportItemsGroup<T> rootGroup, string rootGroupDN, List<BuildInfoItem<T>> items)
				where T : class {

			var dnToGroups = new Dictionary<DN, ReportItemsGroup<T>>();
			dnToGroups.Add(new DN(rootGroupDN), rootGroup);
			foreach (var item in items) {
				var itemDN = new DN(item.ItemDN);
				var parentDN = itemDN.Parent;

				ReportItemsGroup<T> currentGroup;
				if (!dnToGroups.TryGetValue(parentDN, out currentGroup)) {
					// A new group is named after the value of its DN's leaf, for example "G2" for
					// "CN=G2,...".
					currentGroup = new ReportItemsGroup<T>(parentDN.Leaf.Value);
					dnToGroups.Add(parentDN, currentGroup);

					var previousGroup = currentGroup;
					ReportItemsGroup<T> previousParentGroup;
					// The walk stops at the first ancestor already in the map, and TryGetValue
					// leaves that group in previousParentGroup.
					for (DN parent = parentDN.Parent; !dnToGroups.TryGetValue(parent, out previousParentGroup); parent = parent.Parent) {
						previousParentGroup = new ReportItemsGroup<T>(parent.Leaf.Value);
						dnToGroups.Add(parent, previousParentGroup);

						previousParentGroup.Groups.Add(previousGroup);
						previousGroup = previousParentGroup;
					}
					// Attaches the topmost newly created group, or the parent group itself when no
					// ancestor was missing, to the existing ancestor found above.
					previousParentGroup.Groups.Add(previousGroup);
				}
				currentGroup.Items.Add(item.InfoItem);
			}
		}

		/// <summary>
		/// Searches below the container for one object of the given type and ID, requesting no
		/// attributes. If several match, the first result is used, and none throws
		/// DirectoryObjectNotFoundException.
		/// </summary>
		private IAdmTopWrapper FindSingleObjectById(Guid objectId, string objectType, IAdmTopWrapper container) {
			var filterBuilder = new StringBuilder();
			filterBuilder.Append("(&");
			filterBuilder.Append(FilterBuilder.CreateObjectTypeFilter(objectType));
			filterBuilder.Append(FilterBuilder.Create("adm-ObjectID", objectId));
			filterBuilder.Append(")");

			var searcher = container.FindChildObject(true);
			searcher.SearchFilter = filterBuilder.ToString();
			var searchResults = searcher.ExecuteAsSearchResults(new[] { "1.1" });
			if (searchResults.Length == 0) {
				throw new DirectoryObjectNotFoundException();
			}
			var resultKey = new DNDirectoryObjectKey(searchResults[0].AdsPath.DN);
			var result = this.Context.ObjectProvider.GetObject(resultKey);

			return result;
		}

		private IAdmReportScheduledTaskWrapper[] GetAllScheduledTasks() {
			return FindScheduledTasks(null);
		}

		/// <summary>
		/// If no enabled task has this ID, the empty array makes the [0] index throw, which faults
		/// the task in GetScheduledTaskAsync.
		/// </summary>
		private IAdmReportScheduledTaskWrapper GetScheduledTask(Guid taskId) {
			return FindScheduledTasks(taskId)[0];
		}

		/// <summary>
		/// Uses the wrapped root object itself as the searcher. The filter always excludes tasks
		/// with adm-Enabled FALSE and adds an adm-ScheduledTaskID clause only when taskId is given.
		/// </summary>
		private IAdmReportScheduledTaskWrapper[] FindScheduledTasks(Guid? taskId) {
			var wrappedSearcher = (IAdmDirectorySearcher)this.GetWrappedObject();

			var filterBuilder = new StringBuilder();
			filterBuilder.Append("(&");
			filterBuilder.Append(FilterBuilder.CreateObjectTypeFilter("adm-ReportScheduledTask"));
			filterBuilder.Append(FilterBuilder.CreateNegation(
					FilterBuilder.Create("adm-Enabled", "FALSE")));
			if (taskId.HasValue) {
				filterBuilder.Append(FilterBuilder.Create("adm-ScheduledTaskID", taskId.Value));
			}
			filterBuilder.Append(")");
			wrappedSearcher.SearchFilter = filterBuilder.ToString();

			AdmSearchResult[] wrappedResults;
			// The using block disposes the iterator after FetchAll has read every result, so
			// nothing is left open while the tasks are loaded.
			using (var wrappedIterator = wrappedSearcher.ExecuteSearch()) {
				wrappedResults = wrappedIterator.FetchAll();
			}

			var results = new List<IAdmReportScheduledTaskWrapper>();
			foreach (var wrappedResult in wrappedResults) {
				var taskKey = new DNDirectoryObjectKey(wrappedResult.AdsPath.DN);
				// Each hit is loaded through the object provider by its DN so that callers receive
				// full task wrappers.
				var task = (IAdmReportScheduledTaskWrapper)this.Context.ObjectProvider.GetObject(taskKey);
				results.Add(task);
			}

			return results.ToArray();
		}

		/// <summary>
		/// Pairs an info item with the DN it was found at, which BuildTree needs to place the item
		/// under its parent group.
		/// </summary>
		private class BuildInfoItem<T> where T : class {

			private T infoItem;

			private string itemDN;

			public BuildInfoItem(T infoItem, string itemDN) {
				this.infoItem = infoItem;
				this.itemDN = itemDN;
			}

			public T InfoItem {
				get { return this.infoItem; }
			}

			public string ItemDN {
				get { return this.itemDN; }
			}
		}
	}
}
