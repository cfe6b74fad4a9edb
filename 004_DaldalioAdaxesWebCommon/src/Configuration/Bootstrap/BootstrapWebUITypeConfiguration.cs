/*
 * Extends the shared bootstrap configuration with the values of one web interface type, read from
 * a WebUITypeConfigurationSnapshot. The base constructor runs first and fills the shared fields;
 * this constructor then copies the type-specific ones. Some values are regrouped into new objects
 * (browsing and report settings). Two others are computed once from the snapshot: whether any
 * action is enabled, and whether access is restricted for every user.
 */
using System;
using System.Linq;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing;

namespace Daldalio.Adaxes.Web.Common.Configuration.Bootstrap
{
	public class BootstrapWebUITypeConfiguration : BootstrapWebUIConfiguration
	{
		/// <summary>
		/// Fulfils the abstract base property with the snapshot's ManagementExecutionLogSettings,
		/// which the constructor captured.
		/// </summary>
		public override ManagementExecutionLogSettings ExecutionLogSettings => executionLogSettings;

		public Guid Id => id;

		public int Priority => priority;

		public bool ReportsEnabled => reportsEnabled;

		public bool SearchEnabled => searchEnabled;

		public bool HomePageEnabled => homePageEnabled;

		public ComponentsSettings ComponentsSettings => componentsSettings;

		public BrowseDirectorySettings BrowseDirectorySettings => browseDirectorySettings;

		public QuickSelectFilterSettings QuickSelectFilterSettings => quickSelectFilterSettings;

		public PageFooterSettings PageFooterSettings => pageFooterSettings;

		public HomePageHeaderSettings HomePageHeaderSettings => homePageHeaderSettings;

		public bool HasEnabledActions => hasEnabledActions;

		public BootstrapReportSettings ReportsSettings => reportsSettings;

		public bool UseMyPropertiesPageAsDefault => useMyPropertiesPageAsDefault;

		public bool RestrictAccessForAllUsers => restrictAccessForAllUsers;

		public DesignThemeSettings DesignThemeSettings => designThemeSettings;

		public BootstrapWebUITypeConfiguration(WebUITypeConfigurationSnapshot configuration)
			: base(configuration)
		{
			if (configuration == null)
			{
				throw new ArgumentNullException("configuration");
			}

			id = configuration.Id;
			priority = configuration.Priority;
			reportsEnabled = configuration.ReportsEnabled;
			searchEnabled = configuration.SearchEnabled;
			homePageEnabled = configuration.HomePageEnabled;
			componentsSettings = configuration.ComponentsSettings;
			// Four separate browsing settings from the snapshot are bundled into one
			// BrowseDirectorySettings.
			browseDirectorySettings = new BrowseDirectorySettings(configuration.BrowsingAccountPasswordStatusSettings, configuration.BrowsingUserImagesSettings, configuration.BrowsingNavigationSettings, configuration.BrowsingFilterOptionsSettings);
			quickSelectFilterSettings = configuration.QuickSelectFilterSettings;
			executionLogSettings = configuration.ManagementExecutionLogSettings;
			pageFooterSettings = configuration.PageFooterSettings;
			homePageHeaderSettings = configuration.HomePageHeaderSettings;
			// Computed once here, so HasEnabledActions does not reflect later changes to the
			// actions settings.
			hasEnabledActions = DetermineHasEnabledActions(configuration.ActionsSettings);
			// Flattens six report visibility and feature flags into a BootstrapReportSettings. The
			// order of the arguments must match that constructor's parameter order.
			reportsSettings = new BootstrapReportSettings(configuration.ReportsSettings.ShowOverviewsEnabled, configuration.ReportsSettings.ShowReportsEnabled, configuration.ReportsSettings.ShowScheduledReportsEnabled, configuration.ReportsSettings.ShowRecentlyViewedReportsEnabled, configuration.ReportsSettings.SelfSchedulingOfReportsEnabled, configuration.ReportsSettings.PinningOfReportsEnabled);
			// The cast makes the AdvancedParameters lookup bind to the member declared on
			// WebUIConfigurationSnapshot, the same member the base constructor reads.
			useMyPropertiesPageAsDefault = ((WebUIConfigurationSnapshot)configuration).AdvancedParameters.UseMyPropertiesPageAsDefault;
			restrictAccessForAllUsers = DetermineRestrictAccessForAllUsers(configuration.AccessControlForUsers);
			designThemeSettings = configuration.DesignThemeSettings;
		}

		/// <summary>
		/// Returns true as soon as one of these is found: an enabled top-level action, an enabled
		/// action inside any group, or either the My Approvals or the My Requests show flag. For
		/// example, with every action disabled, no groups and only MyRequestsShowEnabled set, the
		/// result is true. Empty action and group lists count as nothing enabled.
		/// </summary>
		private static bool DetermineHasEnabledActions(ActionsSettings settings)
		{
			if (settings.Actions.Any(x => x.Enabled))
				return true;

			foreach (ActionGroup group in settings.Groups)
			{
				if (group.Actions.Any(x => x.Enabled))
					return true;
			}

			if (settings.MyApprovalsRequestsSettings.MyApprovalsShowEnabled || settings.MyApprovalsRequestsSettings.MyRequestsShowEnabled)
				return true;
			return false;
		}

		/// <summary>
		/// True only when access is limited to specified items and that list is empty. With
		/// ADM_WUI_ACT_SPECIFIED and two allowed items the result is false. Any other access
		/// control type gives false, whatever the list holds.
		/// </summary>
		private static bool DetermineRestrictAccessForAllUsers(Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.AccessControlSettings accessControlSettings)
		{
			if (accessControlSettings.AccessControlType == Daldalio.Adaxes.Interop.Adsi.Management.WebUI.ADM_WEBUI_ACCESSCONTROLTYPE_ENUM.ADM_WUI_ACT_SPECIFIED && accessControlSettings.AllowedSpecificItems.Count == 0)
			{
				return true;
			}
			return false;
		}

		private Guid id;
		private int priority;
		private bool reportsEnabled;
		private bool searchEnabled;
		private bool homePageEnabled;
		private ComponentsSettings componentsSettings;
		private BrowseDirectorySettings browseDirectorySettings;
		private QuickSelectFilterSettings quickSelectFilterSettings;
		private ManagementExecutionLogSettings executionLogSettings;
		private PageFooterSettings pageFooterSettings;
		private HomePageHeaderSettings homePageHeaderSettings;
		private bool hasEnabledActions;
		private BootstrapReportSettings reportsSettings;
		private bool useMyPropertiesPageAsDefault;
		private bool restrictAccessForAllUsers;
		private DesignThemeSettings designThemeSettings;
	}
}
