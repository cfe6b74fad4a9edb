using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Models.WebApp;

// ReSharper disable once CheckNamespace
namespace Daldalio.Adaxes.Web.Core.Common.Settings;

/// <summary>
/// Represents reports settings used by restrictor.
/// </summary>
public class ConfigurationRestrictorReportsSettings : IConfigurationRestrictorReportsSettings
{
	/// <summary>
	/// Specifies whether overviews are allowed.
	/// </summary>
	private readonly bool showOverviewsEnabled;

	/// <summary>
	/// Specifies whether Reports is allowed.
	/// </summary>
	private readonly bool showReportsEnabled;

	/// <summary>
	/// Specifies whether Pinning of reports is allowed.
	/// </summary>
	private readonly bool pinningOfReportsEnabled;

	/// <summary>
	/// Specifies whether Self Scheduling of reports is allowed.
	/// </summary>
	private readonly bool selfSchedulingOfReportsEnabled;

	/// <summary>
	/// Specifies reports mode.
	/// </summary>
	private readonly ReportVisibilityMode reportsMode;

	/// <summary>
	/// Set of reports.
	/// </summary>
	private readonly HashSet<Guid> reportSet;

	/// <summary>
	/// Specifies overviews mode.
	/// </summary>
	private readonly ReportVisibilityMode overviewsMode;

	/// <summary>
	/// Set of overviews.
	/// </summary>
	private readonly HashSet<Guid> overviewSet;

	/// <summary>
	/// Set of reports used on home page.
	/// </summary>
	private readonly HashSet<Guid> homePageReports;

	/// <summary>
	/// Initializes a new instance of the <see cref="ConfigurationRestrictorReportsSettings"/> class.
	/// </summary>
	/// <param name="reportsEnabled">Specifies whether report is enabled.</param>
	/// <param name="reportsSettings">Reports settings to use.</param>
	/// <param name="homePageEnabled">Specifies whether homepage is enabled.</param>
	/// <param name="homePageChartsSettings">Home page charts settings to use.</param>
	/// <param name="homePageContentSettings">Home page content settings to use.</param>
	public ConfigurationRestrictorReportsSettings(
		bool reportsEnabled,
		ReportsSettingsDto reportsSettings,
		bool homePageEnabled,
		HomePageChartsSettingsDto homePageChartsSettings,
		HomePageContentSettingsDto homePageContentSettings)
	{
		if (reportsSettings == null)
		{
			throw new ArgumentNullException(nameof(reportsSettings));
		}

		if (homePageChartsSettings == null)
		{
			throw new ArgumentNullException(nameof(homePageChartsSettings));
		}

		if (homePageContentSettings == null)
		{
			throw new ArgumentNullException(nameof(homePageContentSettings));
		}

		// Everything starts hidden and disabled so that when reportsEnabled is false every query
		// denies, except generation of home page reports.
		showOverviewsEnabled = false;
		showReportsEnabled = false;
		pinningOfReportsEnabled = false;
		selfSchedulingOfReportsEnabled = false;
		reportsMode = ReportVisibilityMode.ShowSpecific;
		reportSet = [];
		overviewsMode = ReportVisibilityMode.ShowSpecific;
		overviewSet = [];
		homePageReports = [];

		if (reportsEnabled)
		{
			showOverviewsEnabled = reportsSettings.Overviews;
			showReportsEnabled = reportsSettings.Reports;
			pinningOfReportsEnabled = reportsSettings.PinnedReports;
			selfSchedulingOfReportsEnabled = reportsSettings.SelfScheduling;

			if (reportsSettings.Reports)
			{
				// A null mode falls back to the enum default; SpecificReports is still merged and
				// is read as either an allow list or a deny list depending on that mode.
				reportsMode = reportsSettings.ReportsMode ?? default;
				// UnionWith throws if SpecificReports is null, so the DTO must supply an empty
				// list rather than null when Reports is on.
				reportSet.UnionWith(reportsSettings.SpecificReports);
			}

			if (reportsSettings.Overviews)
			{
				overviewsMode = reportsSettings.OverviewsMode ?? default;
				overviewSet.UnionWith(reportsSettings.SpecificOverviews);
			}
		}

		// Home page reports are gathered even when reportsEnabled is false, so a report shown on
		// an enabled home page can still be generated.
		if (homePageEnabled)
		{
			foreach (var item in homePageContentSettings.Items)
			{
				if (item.Enabled && item.Type == HomePageContentType.Report)
				{
					// Items typed as Report but not of this DTO class are skipped silently rather
					// than failing.
					if (item is ReportHomePageContentItemDto reportHomePageItem)
					{
						homePageReports.Add(reportHomePageItem.ReportId);
					}
				}
			}

			// Charts need both the home page and the chart section enabled, plus the chart item
			// itself.
			if (homePageChartsSettings.Enabled)
			{
				foreach (var chartItem in homePageChartsSettings.Charts)
				{
					if (chartItem.Enabled)
					{
						homePageReports.Add(chartItem.ReportId);
					}
				}
			}
		}
	}

	/// <summary>
	/// Check if browse of the overview is allowed.
	/// </summary>
	/// <param name="overviewId">Overview ID.</param>
	/// <returns><c>true</c> if browse is allowed; otherwise, <c>false</c>.</returns>
	public bool IsOverviewAllowed(Guid overviewId)
	{
		if (!ShowOverviewsEnabled)
		{
			return false;
		}

		// Overview check requires the overviews switch; reports checks below rely only on mode and
		// set, which stay Hide with an empty set when reports are off.
		return IsReportAllowedInReports(overviewId, overviewsMode, overviewSet);
	}

	/// <summary>
	/// Check if browse of the report is allowed.
	/// </summary>
	/// <param name="reportId">Report ID.</param>
	/// <returns><c>true</c> if browse is allowed; otherwise, <c>false</c>.</returns>
	public bool IsReportBrowseAllowed(Guid reportId)
	{
		// reports settings
		if (IsReportAllowedInReports(reportId, reportsMode, reportSet))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Check if report generation is allowed.
	/// </summary>
	/// <param name="reportId">Report ID.</param>
	/// <returns><c>true</c> if generation is allowed; otherwise, <c>false</c>.</returns>
	public bool IsReportGenerationAllowed(Guid reportId)
	{
		// reports settings
		if (IsReportAllowedInReports(reportId, reportsMode, reportSet))
		{
			return true;
		}

		// home page content or charts settings
		if (homePageReports.Contains(reportId))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Filter overviews by reports setting.
	/// </summary>
	/// <param name="overviews">Source overviews.</param>
	/// <returns>Filtered overviews groups.</returns>
	/// <exception cref="ArgumentNullException">overviews is null</exception>
	public ReportItemsGroup<ReportOverviewInfo> FilterOverviews(ReportItemsGroup<ReportOverviewInfo> overviews)
	{
		if (overviews == null)
		{
			throw new ArgumentNullException(nameof(overviews));
		}

		return CreateGroup(overviews);
	}

	/// <summary>
	/// Filter reports by reports setting.
	/// </summary>
	/// <param name="reports">Source reports.</param>
	/// <returns>Filtered reports groups.</returns>
	public ReportItemsGroup<ReportInfoDto> FilterReports(ReportItemsGroup<ReportInfoDto> reports)
	{
		// Unlike FilterOverviews there is no null check here; a null group yields null from
		// CreateGroup.
		return CreateGroup(reports);
	}

	/// <summary>
	/// Gets a value indicating whether overviews are enabled.
	/// </summary>
	/// <value>
	/// <see langword="true"/> if overviews are enabled; otherwise, <see langword="false"/>.
	/// </value>
	public bool ShowOverviewsEnabled => showOverviewsEnabled;

	/// <summary>
	/// Gets a value indicating whether reports are enabled.
	/// </summary>
	/// <value>
	/// <see langword="true"/> if reports are enabled; otherwise, <see langword="false"/>.
	/// </value>
	public bool ShowReportsEnabled => showReportsEnabled;

	/// <summary>
	/// Gets a value indicating whether pinninng of reports is allowed.
	/// </summary>
	/// <value>
	/// <see langword="true"/> if pinning of reports is allowed; otherwise, <see langword="false"/>.
	/// </value>
	public bool PinningOfReportsEnabled => pinningOfReportsEnabled;

	/// <summary>
	/// Gets a value indicating whether Self scheduling of reports is allowed.
	/// </summary>
	/// <value>
	/// <see langword="true"/> if Self scheduling of reports is allowed; otherwise, <see langword="false"/>.
	/// </value>
	public bool IsReportSelfSchedulingEnabled => selfSchedulingOfReportsEnabled;

	/// <summary>
	/// Check if particular report is allowed in reports.
	/// </summary>
	/// <param name="reportId">Report ID.</param>
	/// <param name="reportsItemsMode">Reports items (reports or overviews) mode.</param>
	/// <param name="reportItemsSet">Reports items (reposts or overviews) set.</param>
	/// <returns><c>true</c>, if report is allowed; otherwise, <c>false</c>.</returns>
	private static bool IsReportAllowedInReports(Guid reportId, ReportVisibilityMode reportsItemsMode, HashSet<Guid> reportItemsSet)
	{
		// A mode outside the three known values falls through to deny.
		var result = false;

		switch (reportsItemsMode)
		{
			case ReportVisibilityMode.All:
				result = true;
				break;

			case ReportVisibilityMode.HideSpecific:
				// all items are visible, except specific items, so we need to check that item not in specific items
				result = !reportItemsSet.Contains(reportId);
				break;

			case ReportVisibilityMode.ShowSpecific:
				// all items are hidden except specific items, so we need to check that specific items are visible
				result = reportItemsSet.Contains(reportId);
				break;
		}

		return result;
	}

	/// <summary>
	/// Create new overview group by existing, filtered by reports settings.
	/// </summary>
	/// <param name="group">Existing group.</param>
	/// <returns>New group.</returns>
	private ReportItemsGroup<ReportOverviewInfo> CreateGroup(ReportItemsGroup<ReportOverviewInfo> group)
	{
		var newGroup = new ReportItemsGroup<ReportOverviewInfo>(group.Name);

		switch (overviewsMode)
		{
			case ReportVisibilityMode.All:
				// Show returns the source instance itself rather than a copy, so changes by the
				// caller reach the original tree.
				newGroup = group;
				break;
			
			case ReportVisibilityMode.HideSpecific:
				foreach (var itemInfo in group.Items)
				{
					if (!overviewSet.Contains(itemInfo.Id))
					{
						newGroup.Items.Add(itemInfo);
					}
				}

				foreach (var subGroup in group.Groups)
				{
					// Recursion drops empty subgroups, so a branch whose overviews are all
					// filtered out disappears instead of showing as an empty folder.
					var newSubGroup = CreateGroup(subGroup);
					if (newSubGroup != null)
					{
						newGroup.Groups.Add(newSubGroup);
					}
				}
				break;

			case ReportVisibilityMode.ShowSpecific:
				foreach (var itemInfo in group.Items)
				{
					if (overviewSet.Contains(itemInfo.Id))
					{
						newGroup.Items.Add(itemInfo);
					}
				}

				foreach (var subGroup in group.Groups)
				{
					var newSubGroup = CreateGroup(subGroup);
					if(newSubGroup!=null)
					{
						newGroup.Groups.Add(newSubGroup);
					}
				}
				break;
		}

		// group is empty after filtering?
		if (newGroup.Items.Count > 0 || newGroup.Groups.Count > 0)
		{
			return newGroup;
		}

		return null;
	}

	/// <summary>
	/// Create new report group by existing, filtered by reports settings.
	/// </summary>
	/// <param name="group">Existing group.</param>
	/// <returns>New group.</returns>
	private ReportItemsGroup<ReportInfoDto> CreateGroup(ReportItemsGroup<ReportInfoDto> group)
	{
		// Only this overload tolerates a null group; the overview overload would throw on
		// group.Name.
		if (group == null)
		{
			return null;
		}

		var newGroup = new ReportItemsGroup<ReportInfoDto>(group.Name);

		switch (reportsMode)
		{
			case ReportVisibilityMode.All:
				newGroup = group;
				break;

			case ReportVisibilityMode.HideSpecific:
				foreach (var itemInfo in group.Items)
				{
					if (!reportSet.Contains(itemInfo.Id))
					{
						newGroup.Items.Add(itemInfo);
					}
				}

				foreach (var subGroup in group.Groups)
				{
					var newSubGroup = CreateGroup(subGroup);
					if (newSubGroup != null)
					{
						newGroup.Groups.Add(newSubGroup);
					}
				}
				break;

			case ReportVisibilityMode.ShowSpecific:
				foreach (var itemInfo in group.Items)
				{
					if (reportSet.Contains(itemInfo.Id))
					{
						newGroup.Items.Add(itemInfo);
					}
				}

				foreach (var subGroup in group.Groups)
				{
					var newSubGroup = CreateGroup(subGroup);
					if (newSubGroup != null)
					{
						newGroup.Groups.Add(newSubGroup);
					}
				}
				break;
		}

		// group is empty after filtering?
		if (newGroup.Items.Count > 0 || newGroup.Groups.Count > 0)
		{
			return newGroup;
		}

		return null;
	}
}
