/*
 * Answers a MediatR request for one report overview. It runs two permission checks, loads the
 * overview from the report root container, filters its main, sidebar and related report lists
 * against a browsability predicate, and packs the results with the overview's id, name and change
 * number. The work is synchronous, and the result is wrapped in a completed task.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Reports.Api;
using Daldalio.Adaxes.Web.Core.Reports.Api.ReportOverviews;
using Daldalio.Adaxes.Web.Core.Reports.Dto;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Reports.Api.ReportOverviews
{
	[ServiceRegistration(typeof(IRequestHandler<GetReportOverviewRequest, ReportOverviewConfiguration>))]
	public class ReportOverviewsRequestHandler : ReportsBaseRequestHandler, IRequestHandler<GetReportOverviewRequest, ReportOverviewConfiguration>
	{
		public ReportOverviewsRequestHandler(
			IDirectoryObjectProvider objectProvider,
			IHostAppOperationsSettings hostAppSettings)
			: base(objectProvider, hostAppSettings)
		{
		}

		/// <summary>
		/// Both Ensure checks run before the overview is looked up. The cancellation token is never
		/// consulted.
		/// </summary>
		public Task<ReportOverviewConfiguration> Handle(GetReportOverviewRequest request, CancellationToken cancellationToken)
		{
			EnsureOverviewsEnabled();
			EnsureOverviewGenerationAllowed(request.Id);

			IReportOverviewQueries overviewQueries = ReportRootContainer.As<IReportOverviewQueries>();
			IReportOverview overview = overviewQueries.GetOverview(request.Id);
			ReportOverviewInfo overviewInfo = overview.GetOverviewInfo(FetchReportOverviewInfoOptions.None);
			
			// One predicate instance is shared by all three lists and by each chart and each
			// related-report check.
			var browsableReportPredicate = new BrowsableReportPredicate(this);

			ReportOverviewItemInfo[] mainReports = overview.GetMainReports();
			mainReports = PrepareOverviewItems(mainReports, browsableReportPredicate);

			ReportOverviewItemInfo[] sidebarReports = overview.GetSidebarReports();
			sidebarReports = PrepareOverviewItems(sidebarReports, browsableReportPredicate);

			ReportOverviewItemInfo[] relatedReports = overview.GetRelatedReports();
			relatedReports = PrepareRelatedReports(relatedReports, browsableReportPredicate);

			var configuration = new ReportOverviewConfiguration
			{
				Id = overviewInfo.Id,
				Name = overviewInfo.Name,
				MainReports = mainReports,
				SidebarReports = sidebarReports,
				RelatedReports = relatedReports,
				UsnChanged = overview.UsnChanged
			};

			return Task.FromResult(configuration);
		}

		/// <summary>
		/// Keeps the input order and drops the items for which PrepareOverviewItem returns null.
		/// For example, five items, one with a disabled report and one without a chart, give three
		/// items.
		/// </summary>
		private static ReportOverviewItemInfo[] PrepareOverviewItems(
			ReportOverviewItemInfo[] items, BrowsableReportPredicate browsableReportPredicate)
		{
			var preparedItems = new List<ReportOverviewItemInfo>(items.Length);
			
			for (int i = 0; i < items.Length; ++i)
			{
				ReportOverviewItemInfo preparedItem = PrepareOverviewItem(items[i], browsableReportPredicate);
				if (preparedItem != null)
				{
					preparedItems.Add(preparedItem);
				}
			}

			return preparedItems.ToArray();
		}

		/// <summary>
		/// Returns null for a disabled report or a missing chart. A non-browsable main report is
		/// still kept, but it is wrapped in AppReportInfo with the flag set to false, while
		/// non-browsable related reports are removed.
		/// </summary>
		private static ReportOverviewItemInfo PrepareOverviewItem(
			ReportOverviewItemInfo item, BrowsableReportPredicate browsableReportPredicate)
		{
			// We don't need disabled reports in report overviews.
			if (item.ReportInfo.Disabled)
			{
				return null;
			}

			bool reportIsBrowsable = browsableReportPredicate.IsMatch(item.ReportInfo);
			var appReportInfo = new AppReportInfo(item.ReportInfo, reportIsBrowsable);

			ReportChartInfo chartInfo = item.ChartInfo;
			if (chartInfo == null)
			{
				return null;
			}

			// The chart is replaced by a copy stripped of reports the predicate rejects.
			chartInfo = RemoveNotBrowsableReports(chartInfo, browsableReportPredicate);

			var relatedReports = new List<ReportInfoDto>(item.RelatedReports.Count);
			foreach (ReportInfoDto relatedReport in item.RelatedReports)
			{
				if (browsableReportPredicate.IsMatch(relatedReport))
				{
					relatedReports.Add(relatedReport);
				}
			}

			// A new item is built rather than the input being changed, so the overview's own item
			// arrays stay as loaded.
			return new ReportOverviewItemInfo(
				item.ItemIndex, appReportInfo, item.CustomTitle, chartInfo, item.ReportArguments, relatedReports.ToArray());
		}

		// Does not return null. Can return empty array.
		private static ReportOverviewItemInfo[] PrepareRelatedReports(
			ReportOverviewItemInfo[] items, BrowsableReportPredicate browsableReportPredicate)
		{
			// Unlike PrepareOverviewItems, there is no disabled or chart check here. Each item is
			// kept unchanged when its report matches the predicate and is dropped otherwise.
			var preparedItems = new List<ReportOverviewItemInfo>(items.Length);

			for (int i = 0; i < items.Length; ++i)
			{
				ReportOverviewItemInfo item = items[i];
				if (browsableReportPredicate.IsMatch(item.ReportInfo))
				{
					preparedItems.Add(item);
				}
			}

			return preparedItems.ToArray();
		}
	}
}
