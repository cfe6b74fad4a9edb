/*
 * Base class for report API controllers that require an authenticated caller and the web interface
 * configuration type. It guards actions with report, overview and generation permissions from host
 * settings. It loads reports from the report root container and returns 404 errors when they are
 * missing. It builds report configuration DTOs with links the current user may not browse stripped
 * from charts and related reports. Browsability combines the disabled flag, a host-settings check
 * and the set of allowed report IDs the container returns; that set is fetched once per predicate
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Models.WebApp;

namespace Daldalio.Adaxes.Web.App.Reports.Controllers;

[Authorize, ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface), ApiController]
public abstract class ReportsBaseController : ControllerBase
{
	private readonly IDirectoryObjectProvider admObjectProvider; 
	private readonly IHostAppOperationsSettings hostAppSettings;

	private IDirectoryObject reportRootContainer;

	/// <summary>
	/// Null dependencies are rejected at construction, so later members use the fields without
	/// checks.
	/// </summary>
	protected ReportsBaseController(IDirectoryObjectProvider admObjectProvider, IHostAppOperationsSettings hostAppSettings)
	{
		if (null == admObjectProvider)
			throw new ArgumentNullException(nameof(admObjectProvider));

		if (null == hostAppSettings)
			throw new ArgumentNullException(nameof(hostAppSettings));

		this.admObjectProvider = admObjectProvider;
		this.hostAppSettings = hostAppSettings;
	}

	protected IHostAppOperationsSettings HostAppOperationsSettings => hostAppSettings;

	/// <summary>
	/// May return null, if not allowed by DACL.
	/// </summary>
	protected IDirectoryObject ReportRootContainer => reportRootContainer ??= admObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.ReportRoot);

	/// <summary>
	/// May return null, if <see cref="ReportRootContainer"/> container returns null.
	/// </summary>
	private IReportQueries ReportQueries => ReportRootContainer.As<IReportQueries>();

	/// <summary>
	/// Reports a null argument as a 400 response, reusing the message text of an
	/// ArgumentNullException for that name.
	/// </summary>
	protected static void EnsureThatNotNull(object value, string name)
	{
		if (value == null)
		{
			var exc = new ArgumentNullException(name);
			throw new WebApiException(exc.Message, HttpStatusCode.BadRequest);
		}
	}

	protected void EnsureReportGenerationAllowed(Guid reportId)
	{
		if (false == HostAppOperationsSettings.ReportsSettings.IsReportGenerationAllowed(reportId))
			throw new ActionNotAllowedException();
	}

	protected void EnsureOverviewsEnabled()
	{
		if (false == HostAppOperationsSettings.ReportsSettings.ShowOverviewsEnabled)
			throw new ActionNotAllowedException();
	}

	protected void EnsureOverviewGenerationAllowed(Guid overviewId)
	{
		if (false == HostAppOperationsSettings.ReportsSettings.IsOverviewAllowed(overviewId))
			throw new ActionNotAllowedException();
	}

	/// <summary>
	/// A report missing from the directory becomes a WebApiException with status 404 and the
	/// directory error's message.
	/// </summary>
	protected IReport GetReport(Guid reportId)
	{
		try
		{
			var report = ReportQueries.GetReport(reportId);
			return report;
		}
		catch (DirectoryObjectNotFoundException ex)
		{
			throw new WebApiException(ex.Message, HttpStatusCode.NotFound);
		}
	}

	/// <summary>
	/// Retrieves Report configuration from AD.
	/// </summary>
	/// <param name="report">Report to retrieve configuration from.</param>
	/// <param name="resolveValRefs">
	/// Specifies whether to resolve view name references (e.g. "abschema:AdaxesUser") to actual value (e.g. "dbf8d92e1e8aa64da3e6aa3fbb8382a7").
	/// </param>
	/// <param name="browsableReportPredicate">
	/// Predicate determining whether a linked report is allowed to be browsed by current user.
	/// </param>
	protected ReportConfigurationDto GetConfigurationInfo(IReport report, bool resolveValRefs, BrowsableReportPredicate browsableReportPredicate)
	{
		if (null == report)
			throw new ArgumentNullException(nameof(report));

		var reportConfiguration = report.GetConfiguration();
		var dto = reportConfiguration.ToDto(resolveValRefs);
		// When the caller passes no predicate, a new one is made. One instance serves both the
		// chart and the related reports, so the allowed-ID set is fetched at most once per call.
		var browsablePredicate = browsableReportPredicate ?? new BrowsableReportPredicate(this);

		if (null != dto.Chart)
			dto.Chart = RemoveNotBrowsableReports(dto.Chart, browsablePredicate);

		// Keeps related reports that pass the predicate. For example, with three related reports
		// where one is disabled and one is outside the allowed set, one survives. Since 1 differs
		// from 3, the DTO gets the filtered array; an unchanged count leaves the original array in
		// place.
		var browsableRelatedReports = new List<ReportInfoDto>(dto.RelatedReports.Length);
		foreach (var relatedReport in dto.RelatedReports)
		{
			var relatedReportDto = relatedReport;
			if (browsablePredicate.IsMatch(relatedReportDto))
				browsableRelatedReports.Add(relatedReportDto);
		}

		if (browsableRelatedReports.Count != dto.RelatedReports.Length)
			dto.RelatedReports = browsableRelatedReports.ToArray();

		return dto;
	}

	/// <summary>
	/// Removes not browsable items from chart.
	/// </summary>
	/// <param name="chart">Chart configuration.</param>
	/// <param name="predicate">Predicate determining whether a linked report is allowed to be browsed by current user.</param>
	/// <returns><paramref name="chart"/> or a chart without not browsable items.</returns>
	protected static ReportChartInfo RemoveNotBrowsableReports(ReportChartInfo chart, BrowsableReportPredicate predicate)
	{
		if (null == chart)
			throw new ArgumentNullException(nameof(chart));
		if (null == predicate)
			throw new ArgumentNullException(nameof(predicate));

		// Only pie and bar charts are cast to multi-item charts; any other chart type is returned
		// unchanged.
		if (chart.Type == ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_PIE
			|| chart.Type == ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_BAR)
		{
			var hasNotBrowsableItem = false;
			var multiItemChart = (ReportChartMultiItemInfo)chart;
			var browsableItems = new ReportChartItemInfo[multiItemChart.Items.Length];
			for (var i = 0; i < multiItemChart.Items.Length; i++)
			{
				var item = multiItemChart.Items[i];
				// Items without a linked report are kept as they are. An item whose linked report
				// fails the predicate is rebuilt with its label, tooltip and color and null for
				// the other two arguments, which keeps the item count and order.
				if (item.LinkedReport == null || predicate.IsMatch(item.LinkedReport))
					browsableItems[i] = item;
				else
				{
					hasNotBrowsableItem = true;
					browsableItems[i] = new ReportChartItemInfo(item.Label, item.Tooltip, item.Color, null, null);
				}
			}

			// A new chart is built only when some item was replaced; otherwise the caller gets the
			// same instance back.
			if (hasNotBrowsableItem)
			{
				return new ReportChartMultiItemInfo(chart.Type, chart.Color, chart.DisplayTotalCount,
					browsableItems);
			}
		}

		return chart;
	}

	protected class BrowsableReportPredicate
	{
		private readonly ReportsBaseController owner;
		private HashSet<Guid> allowedReportIds;

		public BrowsableReportPredicate(ReportsBaseController owner)
		{
			this.owner = owner;
		}

		public bool IsMatch(ReportInfoDto reportInfo)
		{
			if (null == reportInfo)
				throw new ArgumentNullException(nameof(reportInfo));

			// Checks run in order: the disabled flag, then host settings, and only then the
			// allowed-ID set. That set is loaded from the report root container on first need and
			// reused for later calls on this instance.
			if (reportInfo.Disabled)
				return false;

			if (false == owner.HostAppOperationsSettings.ReportsSettings.IsReportBrowseAllowed(reportInfo.Id))
				return false;

			allowedReportIds ??= owner.ReportRootContainer.As<IAllowedReportOps>().GetAllowedReportIds();
			return allowedReportIds.Contains(reportInfo.Id);
		}
	}
}
