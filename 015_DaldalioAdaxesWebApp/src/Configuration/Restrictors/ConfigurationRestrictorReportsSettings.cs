using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;

namespace Daldalio.Adaxes.Web.App.Configuration.Restrictors
{
	/// <summary>
	/// Represents reports settings restrictor.
	/// </summary>
	public class ConfigurationRestrictorReportsSettings : IConfigurationRestrictorReportsSettings
	{
		/// <summary>
		/// Constructs new instance.
		/// </summary>
		/// <param name="reportsEnabled">A value indicating whether reports are enabled (or overviews).</param>
		/// <param name="reportsSettings">The reports settings.</param>
		/// <param name="homePageEnabled">A value indicating whether home page is enabled.</param>
		/// <param name="homePageChartsSettings">The settings of charts on the home page.</param>
		/// <param name="homePageContentSettings">The settings of the home page content.</param>
		public ConfigurationRestrictorReportsSettings(bool reportsEnabled, ReportsSettingsDto reportsSettings, bool homePageEnabled,
			HomePageChartsSettingsDto homePageChartsSettings, HomePageContentSettingsDto homePageContentSettings)
		{
			if (reportsSettings == null)
				throw new ArgumentNullException(nameof(reportsSettings));
			if (homePageChartsSettings == null)
				throw new ArgumentNullException(nameof(homePageChartsSettings));
			if (homePageContentSettings == null)
				throw new ArgumentNullException(nameof(homePageContentSettings));

			// defaults
			showOverviewsEnabled=false;
			showReportsEnabled=false;
			pinningOfReportsEnabled=false;
			selfSchedulingOfReportsEnabled = false;

			reportsMode=ReportVisibilityMode.Allow;
			reportSet=[];
			overviewsMode=ReportVisibilityMode.Allow;
			overviewSet=[];

			homePageReports=[];

			if (reportsEnabled)
			{
				showOverviewsEnabled = reportsSettings.Overviews;
				showReportsEnabled = reportsSettings.Reports;
				pinningOfReportsEnabled = reportsSettings.PinnedReports;
				selfSchedulingOfReportsEnabled = reportsSettings.SelfScheduling;

				if (reportsSettings.Reports)
				{
					// A missing mode while the section is enabled means every item is visible, so
					// the specific set is then ignored.
					reportsMode = reportsSettings.ReportsMode ?? ReportVisibilityMode.All;
					reportSet.UnionWith(reportsSettings.SpecificReports);
				}

				if (reportsSettings.Overviews)
				{
					overviewsMode = reportsSettings.OverviewsMode ?? ReportVisibilityMode.All;
					overviewSet.UnionWith(reportsSettings.SpecificOverviews);
				}
			}

			// Reports placed on the enabled home page, as content items or enabled charts, are
			// gathered separately; they allow generation only, not browsing.
			if (homePageEnabled)
			{
				foreach (var item in homePageContentSettings.Items)
				{
					if (!item.Enabled)
						continue;
					if (item.Type != HomePageContentType.Report)
						continue;

					// Items whose type is Report but which are not ReportHomePageContentItemDto
					// are skipped without an error.
					var info = item as ReportHomePageContentItemDto;
					if (info != null)
						homePageReports.Add(info.ReportId);
				}

				if (homePageChartsSettings.Enabled)
				{
					foreach (var item in homePageChartsSettings.Charts)
					{
						if (!item.Enabled)
							continue;
						homePageReports.Add(item.ReportId);
					}
				}
			}
		}

		/// <summary>
		/// Returns <see cref="bool"/> value indicating whether overview is allowed to browse.
		/// </summary>
		/// <param name="overviewId">The overview Id.</param>
		public bool IsOverviewAllowed(Guid overviewId)
		{
			// Overviews need their own switch; reports have no such check here because their mode
			// stays Allow with an empty set when reports are off.
			if (!ShowOverviewsEnabled)
				return false;

			return IsReportAllowedInReports(overviewId, overviewsMode, overviewSet);
		}

		/// <summary>
		/// Returns <see cref="bool"/> value indicating whether it is allowed to browse report information.
		/// </summary>
		/// <param name="reportId">The report Id.</param>
		public bool IsReportBrowseAllowed(Guid reportId)
		{
			// Home page reports are left out here on purpose, unlike in IsReportGenerationAllowed.
			if (IsReportAllowedInReports(reportId, reportsMode, reportSet))
				return true;

			return false;
		}

		/// <summary>
		/// Returns <see cref="bool"/> value indicating whether it is allowed to generate the report or export it.
		/// </summary>
		/// <param name="reportId">The report Id.</param>
		public bool IsReportGenerationAllowed(Guid reportId)
		{
			if (IsReportAllowedInReports(reportId, reportsMode, reportSet))
				return true;

			// For example, a report hidden by the Deny set can still be generated if an enabled
			// chart on the home page uses it.
			if (homePageReports.Contains(reportId))
				return true;

			return false;
		}

		/// <inheritdoc/>
		public ReportItemsGroup<ReportOverviewInfo> FilterOverviews(ReportItemsGroup<ReportOverviewInfo> overviews)
		{
			if (overviews == null)
				throw new ArgumentNullException("overviews");

			// The result is null when filtering leaves no items and no child groups.
			return CreateGroup(overviews);
		}

		/// <inheritdoc/>
		public ReportItemsGroup<ReportInfoDto> FilterReports(ReportItemsGroup<ReportInfoDto> reports)
		{
			return CreateGroup(reports);
		}

		/// <summary>
		/// Gets a value indicating whether overviews enabled.
		/// </summary>
		/// <returns><see cref="bool"/> value indicating whether overviews enabled.</returns>
		public bool ShowOverviewsEnabled
		{
			get
			{
				return showOverviewsEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether generic reports are enabled.
		/// </summary>
		/// <returns><see cref="bool"/> value indicating whether generic reports are enabled.</returns>
		public bool ShowReportsEnabled
		{
			get
			{
				return showReportsEnabled;
			}
		}

		/// <summary>
		/// Gets a value indicating whether pinning of reports is enabled.
		/// </summary>
		/// <returns><see cref="bool"/> value indicating whether pinning of reports is enabled.</returns>
		public bool PinningOfReportsEnabled
		{
			get
			{
				return pinningOfReportsEnabled;
			}
		}

		public bool IsReportSelfSchedulingEnabled
		{
			get
			{
				return selfSchedulingOfReportsEnabled;
			}
		}

		/// <summary>
		/// All ignores the set, Deny lets through ids that are not in it, and Allow lets through
		/// only ids that are in it. Any other mode value allows nothing.
		/// </summary>
		private static bool IsReportAllowedInReports(Guid reportId, ReportVisibilityMode reportsItemsMode, HashSet<Guid> reportItemsSet)
		{
			bool isAllowed = false;

			switch (reportsItemsMode)
			{
				case ReportVisibilityMode.All:
					isAllowed = true;
					break;
				case ReportVisibilityMode.Deny:
					isAllowed = !reportItemsSet.Contains(reportId);
					break;
				case ReportVisibilityMode.Allow:
					isAllowed = reportItemsSet.Contains(reportId);
					break;
			}

			return isAllowed;
		}

		private ReportItemsGroup<ReportOverviewInfo> CreateGroup(ReportItemsGroup<ReportOverviewInfo> group)
		{
			var newGroup = new ReportItemsGroup<ReportOverviewInfo>(group.Name);
			switch (overviewsMode)
			{
				case ReportVisibilityMode.All:
					// In All mode the input group itself is returned, not a copy, so later changes
					// to the result also change the input.
					newGroup = group;
					break;
				case ReportVisibilityMode.Deny:
					foreach (var item in group.Items)
					{
						if (!overviewSet.Contains(item.Id))
							newGroup.Items.Add(item);
					}
					foreach (var childGroup in group.Groups)
					{
						var newChildGroup = CreateGroup(childGroup);
						if (newChildGroup != null)
							newGroup.Groups.Add(newChildGroup);
					}
					break;
				case ReportVisibilityMode.Allow:
					foreach (var item in group.Items)
					{
						if (overviewSet.Contains(item.Id))
							newGroup.Items.Add(item);
					}
					foreach (var childGroup in group.Groups)
					{
						var newChildGroup = CreateGroup(childGroup);
						if (newChildGroup != null)
							newGroup.Groups.Add(newChildGroup);
					}
					break;
			}

			// Empty groups are pruned so the caller never gets a group with nothing in it. This
			// also drops an empty group in All mode.
			return (newGroup.Items.Count > 0 || newGroup.Groups.Count > 0) ? newGroup : null;
		}

		private ReportItemsGroup<ReportInfoDto> CreateGroup(ReportItemsGroup<ReportInfoDto> group)
		{
			// Unlike the overview overload, a null group gives null instead of an exception, so
			// FilterReports accepts null.
			if (group == null)
				return null;

			var newGroup = new ReportItemsGroup<ReportInfoDto>(group.Name);
			switch (reportsMode)
			{
				case ReportVisibilityMode.All:
					newGroup = group;
					break;
				case ReportVisibilityMode.Deny:
					foreach (var item in group.Items)
					{
						if (!reportSet.Contains(item.Id))
							newGroup.Items.Add(item);
					}
					foreach (var childGroup in group.Groups)
					{
						var newChildGroup = CreateGroup(childGroup);
						if (newChildGroup != null)
							newGroup.Groups.Add(newChildGroup);
					}
					break;
				case ReportVisibilityMode.Allow:
					foreach (var item in group.Items)
					{
						if (reportSet.Contains(item.Id))
							newGroup.Items.Add(item);
					}
					foreach (var childGroup in group.Groups)
					{
						var newChildGroup = CreateGroup(childGroup);
						if (newChildGroup != null)
							newGroup.Groups.Add(newChildGroup);
					}
					break;
			}

			return (newGroup.Items.Count > 0 || newGroup.Groups.Count > 0) ? newGroup : null;
		}

		private readonly bool showOverviewsEnabled, showReportsEnabled, pinningOfReportsEnabled, selfSchedulingOfReportsEnabled;

		private readonly ReportVisibilityMode reportsMode;
		private readonly HashSet<Guid> reportSet;

		private readonly ReportVisibilityMode overviewsMode;
		private readonly HashSet<Guid> overviewSet;

		private readonly HashSet<Guid> homePageReports;
	}
}
