/*
 * Builds the paths of the report containers once, from ReportsSettingsSection.Instance, when the
 * class is initialized. Each container lies under the replicated partition's configuration
 * container: the root container first, then four containers directly beneath the root. Because
 * this runs in a static initializer, an exception while building the paths surfaces as
 * TypeInitializationException on first use of the class.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;

namespace Daldalio.Adaxes.Reports
{
	/// <summary>
	/// Provides the paths of the report containers in the configuration partition.
	/// </summary>
	internal class ReportsConfigurationSettings
	{
		private static readonly ReportsConfigurationSettings instance =
			new ReportsConfigurationSettings(ReportsSettingsSection.Instance);

		private AdsPath rootContainerPath;
		
		private AdsPath reportsContainerPath;
		private AdsPath reportOverviewsContainerPath;
		private AdsPath reportScheduleContainerPath;
		private AdsPath reportCategoriesContainerPath;

		/// <summary>
		/// Public, so settings can also be built from a section other than the shared instance.
		/// </summary>
		public ReportsConfigurationSettings(ReportsSettingsSection configSection)
		{
			// For example, a root RDN R and reports RDN P give the reports path config/R/P. All
			// four child paths depend on this root.
			rootContainerPath = BackendInfo.Current.ReplicatedPartition.ConfigurationContainerPath.CreateChildPath(configSection.RootContainerRdn);

			reportsContainerPath = rootContainerPath.CreateChildPath(configSection.ReportsContainerRdn);
			reportOverviewsContainerPath = rootContainerPath.CreateChildPath(configSection.ReportOverviewsContainerRdn);
			reportScheduleContainerPath = rootContainerPath.CreateChildPath(configSection.ReportScheduleContainerRdn);
			reportCategoriesContainerPath = rootContainerPath.CreateChildPath(configSection.ReportCategoriesContainerRdn);
		}

		public static ReportsConfigurationSettings Instance { get { return instance; } }

		public AdsPath RootContainerPath
		{
			get { return rootContainerPath; }
		}

		public AdsPath ReportsContainerPath
		{
			get { return reportsContainerPath; }
		}

		public AdsPath ReportOverviewsContainerPath
		{
			get { return reportOverviewsContainerPath; }
		}

		public AdsPath ReportScheduleContainerPath
		{
			get { return reportScheduleContainerPath; }
		}

		public AdsPath ReportCategoriesContainerPath
		{
			get { return reportCategoriesContainerPath; }
		}
	}
}
