/*
 * Holds the reports and overviews visibility settings of the web interface. The constructor
 * converts the configured overview and report ID strings into Guid values and stores them with the
 * flags and visibility modes. The getters then return those values unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Web.Common.Configuration.Base;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	[System.Serializable]
	public class ReportsSettings
	{
		#region Private variables

		private readonly bool showOverviewsEnabled;
		private readonly ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM overviewVisibilityMode;

		private ReadOnlyCollection<Guid> specificOverviews;

		private readonly bool showReportsEnabled;
		private readonly ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM reportsVisibilityMode;
		private ReadOnlyCollection<Guid> specificReports;
		private readonly bool showScheduledReportsEnabled;
		private readonly bool showRecentlyViewedReportsEnabled;
		private readonly bool selfSchedulingOfReportsEnabled;
		private readonly bool pinningOfReportsEnabled;

		#endregion
		/// <summary>
		/// Any ID string that new Guid cannot parse makes the constructor throw: FormatException
		/// for a malformed string, ArgumentNullException for a null entry. One bad ID therefore
		/// stops the whole settings object from being built.
		/// </summary>
		public ReportsSettings(
				bool showOverviewsEnabled,
				ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM overviewVisibilityMode,
				string[] specificOverviews,
				bool showReportsEnabled,
				ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM reportsVisibilityMode,
				string[] specificReports,
				bool showScheduledReportsEnabled,
				bool showRecentlyViewedReportsEnabled,
				bool selfSchedulingOfReportsEnabled,
				bool pinningOfReportsEnabled)
		{
			this.showOverviewsEnabled = showOverviewsEnabled;
			this.overviewVisibilityMode = overviewVisibilityMode;
			// Built into a new list so that a null array yields an empty collection. The stored
			// IDs keep the input order, duplicates included, e.g. two identical ID strings give
			// two equal Guid entries.
			List<Guid> specificOverviewsIDs = new List<Guid>();
			if (specificOverviews != null)
			{
				foreach (string sSpecificOverviewID in specificOverviews)
				{
					// new Guid accepts the standard textual forms, such as 32 hex digits with or
					// without hyphens and braces, in either letter case.
					specificOverviewsIDs.Add(new Guid(sSpecificOverviewID));
				}
			}
			this.specificOverviews = new ReadOnlyCollection<Guid>(specificOverviewsIDs);

			this.showReportsEnabled = showReportsEnabled;
			this.reportsVisibilityMode = reportsVisibilityMode;
			// Same conversion as for overviews. It runs after them, so a bad overview ID throws
			// before any report ID is checked.
			List<Guid> specificReportsIDs = new List<Guid>();
			if (specificReports != null)
			{
				foreach (string sSpecificReportID in specificReports)
				{
					specificReportsIDs.Add(new Guid(sSpecificReportID));
				}
			}
			this.specificReports = new ReadOnlyCollection<Guid>(specificReportsIDs);

			this.showScheduledReportsEnabled = showScheduledReportsEnabled;
			this.showRecentlyViewedReportsEnabled = showRecentlyViewedReportsEnabled;
			this.selfSchedulingOfReportsEnabled = selfSchedulingOfReportsEnabled;
			this.pinningOfReportsEnabled = pinningOfReportsEnabled;
		}

		public bool ShowOverviewsEnabled
		{
			get
			{
				return this.showOverviewsEnabled;
			}
		}

		public ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM OverviewVisibilityMode
		{
			get
			{
				return this.overviewVisibilityMode;
			}
		}

		public ReadOnlyCollection<Guid> SpecificOverviews
		{
			get
			{
				return this.specificOverviews;
			}
		}

		public bool ShowReportsEnabled
		{
			get
			{
				return this.showReportsEnabled;
			}
		}

		public ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM ReportsVisibilityMode
		{
			get
			{
				return this.reportsVisibilityMode;
			}
		}

		public ReadOnlyCollection<Guid> SpecificReports
		{
			get
			{
				return this.specificReports;
			}
		}

		public bool ShowScheduledReportsEnabled
		{
			get
			{
				return this.showScheduledReportsEnabled;
			}
		}

		public bool ShowRecentlyViewedReportsEnabled
		{
			get
			{
				return this.showRecentlyViewedReportsEnabled;
			}
		}

		public bool SelfSchedulingOfReportsEnabled
		{
			get
			{
				return this.selfSchedulingOfReportsEnabled;
			}
		}

		public bool PinningOfReportsEnabled
		{
			get
			{
				return this.pinningOfReportsEnabled;
			}
		}
	}
}
