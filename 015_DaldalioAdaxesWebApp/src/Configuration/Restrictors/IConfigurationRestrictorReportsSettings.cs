/*
 * Report settings: per-Guid checks for overviews and reports, filters that take and return a
 * ReportItemsGroup, and feature switches. Generating and browsing a report are separate checks on
 * the same report Guid.
 */
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using System;

namespace Daldalio.Adaxes.Web.App.Configuration.Restrictors
{
	public interface IConfigurationRestrictorReportsSettings
	{
		bool IsOverviewAllowed(Guid overviewId);

		bool IsReportGenerationAllowed(Guid reportId);

		bool IsReportBrowseAllowed(Guid reportId);

		ReportItemsGroup<ReportOverviewInfo> FilterOverviews(ReportItemsGroup<ReportOverviewInfo> overviews);

		ReportItemsGroup<ReportInfoDto> FilterReports(ReportItemsGroup<ReportInfoDto> reports);

		bool ShowOverviewsEnabled { get; }

		bool ShowReportsEnabled { get; }

		bool PinningOfReportsEnabled { get; }

		bool IsReportSelfSchedulingEnabled { get; }
	}
}
