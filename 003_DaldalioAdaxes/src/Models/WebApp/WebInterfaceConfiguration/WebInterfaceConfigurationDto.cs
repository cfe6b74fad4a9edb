using System;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration
{
    /// <summary>
    /// Web Interface configuration object.
    /// </summary>
    public class WebInterfaceConfigurationDto : WebInterfaceConfigurationDtoBase
    {
		/// <summary>
		/// <inheritdoc cref="IStronglyTypedWebInterfaceConfiguration.Type"/>
		/// </summary>
		public override WebInterfaceConfigurationType Type => WebInterfaceConfigurationType.WebInterface;

		/// <summary>
		/// Gets or sets GUID of object container.
		/// </summary>
		public Guid? Id { get; set; }

        /// <summary>
        /// Gets or sets the settings that identify application for presentation of configuration to the end-user.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the value that specifies the order in which configurations are processed.
        /// </summary>
        public int? Priority { get; set; }

		/// <summary>
		/// Gets or sets the operations settings.
		/// </summary>
		public OperationsSettingsDto Operations { get; set; }

		/// <summary>
		/// Gets or sets the forms & views settings.
		/// </summary>
		public FormsAndViewsSettingsDto FormsAndViews { get; set; }

		/// <summary>
		/// Gets or sets the page footer settings.
		/// </summary>
		public PageFooterSettingsDto PageFooter { get; set; }

		/// <summary>
		/// Gets or sets the value of "homePageEnabled" flag.
		/// </summary>
		public bool? HomePageEnabled { get; set; }

		/// <summary>
		/// Gets or sets the value of "searchEnabled" flag.
		/// </summary>
		public bool? SearchEnabled { get; set; }

		/// <summary>
		/// Gets or sets the value of "reportsEnabled" flag.
		/// </summary>
		public bool? ReportsEnabled { get; set; }

		/// <summary>
		/// Gets or sets the value of "UseCommonSignInSettings" flag.
		/// </summary>
		public bool? UseCommonSignInSettings { get; set; }

		/// <summary>
		/// Gets or sets the action settings.
		/// </summary>
		public ActionsSettingsDto Actions { get; set; }

		/// <summary>
		/// Gets or sets the home page header settings.
		/// </summary>
		public HomePageHeaderSettingsDto HomePageHeader { get; set; }

		/// <summary>
		/// Gets or sets the charts settings.
		/// </summary>
		public HomePageChartsSettingsDto HomePageCharts { get; set; }

		/// <summary>
		/// Gets or sets the home page content settings.
		/// </summary>
		public HomePageContentSettingsDto HomePageContent { get; set; }

		/// <summary>
		/// Gets or sets the home page cards settings.
		/// </summary>
		public HomePageCardsSettingsDto HomePageCards { get; set; }

        /// <summary>
        /// Gets or sets the browsing filter settings.
        /// </summary>
        public BrowsingFilterSettingsDto BrowsingFilter { get; set; }
		
        /// <summary>
        /// Gets or sets the access control settings for user browsing Web Interface.
        /// </summary>
        public AccessControlSettingsDto AccessControlForUsers { get; set; }

		/// <summary>
		/// Gets or sets the mouseover popup settings.
		/// </summary>
		public MouseoverPopupSettingsDto MouseoverPopups { get; set; }

		/// <summary>
		/// Gets or sets the quick select and filter setting.
		/// </summary>
		public QuickSelectFilterSettingsDto QuickSelectAndFilter { get; set; }

		/// <summary>
		/// Gets or sets the navigation settings.
		/// </summary>
		public NavigationSettingsDto Navigation { get; set; }

		/// <summary>
		/// Gets or sets the columns settings.
		/// </summary>
		public BrowsingColumnsSettingsDto Columns { get; set; }

		/// <summary>
		/// Gets or sets the action execution log settings.
		/// </summary>
		public ExecutionLogSettingsDto ExecutionLog { get; set; }

		/// <summary>
		/// Gets or sets the user images settings.
		/// </summary>
		public UserImagesSettingsDto UserImages { get; set; }

		/// <summary>
		/// Gets or sets the account and password status settings.
		/// </summary>
		public AccountPasswordStatusSettingsDto AccountAndPasswordStatuses { get; set; }

		/// <summary>
		/// Gets or sets the components settings.
		/// </summary>
		public ComponentsSettingsDto Components { get; set; }

		/// <summary>
		/// Gets or sets the search settings.
		/// </summary>
		public SearchSettingsDto Search { get; set; }

		/// <summary>
		/// Gets or sets the Reports settings.
		/// </summary>
		public ReportsSettingsDto Reports { get; set; }

		/// <summary>
		/// Gets or sets the theme settings.
		/// </summary>
		public ThemeSettingsDto Theme { get; set; }

		/// <summary>
		/// Gets or sets the sign-in idle sign-out settings.
		/// </summary>
		public IdleSignOutSettingsDto IdleSignOut { get; set; }
	}
}
