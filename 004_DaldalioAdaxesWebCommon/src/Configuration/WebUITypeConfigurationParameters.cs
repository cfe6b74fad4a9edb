using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Web.Common.Configuration.Browsing;
using Daldalio.Adaxes.Web.Common.Configuration.HomePage;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	/// <summary>
	/// WebUI type configuration parameters.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", MessageId = "Daldalio.Adaxes.Web.Common.Configuration.WebUITypeConfigurationParameters",
		Justification = "There is no reason to rename the class just for the sake of #CA1724.")]
	public class WebUITypeConfigurationParameters : WebUIConfigurationParameters
	{
		#region Private Data Members

		/// <summary>
		/// A null display name is stored as is and is not replaced here. The fallback is resolved
		/// later by WebUITypeConfiguration.DisplayName.
		/// </summary>
		private string displayName;
		/// <summary>
		/// Null means the priority is not set, and WebUITypeConfiguration reads it as 0.
		/// </summary>
		private int? priority;

		#region Type-specific Settings

		/// <summary>
		/// Each of these nullable flags can be left unset. WebUITypeConfiguration treats null the
		/// same as false, so an unset flag disables the feature.
		/// </summary>
		private bool? reportsEnabled;
		private bool? searchEnabled;
		private bool? homePageEnabled;
		/// <summary>
		/// Null means the flag is not set. The consuming configuration turns null into false.
		/// </summary>
		private bool? signInUseCommonSettingsEnabled;

		/// <summary>
		/// The settings objects below may be left null. WebUITypeConfiguration replaces each null
		/// with a built-in default, so null here means "use the default".
		/// </summary>
		private PageFooterSettings pageFooterSettings;

		#endregion Type-specific Settings

		/// <summary>
		/// A null value here means every user gets access. The configuration substitutes an
		/// all-users access control setting.
		/// </summary>
		private AccessControlSettings accessControlForUsers;
		private ComponentsSettings componentsSettings;
		private BrowsingAccountPasswordStatusSettings browsingAccountPasswordStatusSettings;
		private BrowsingUserImagesSettings browsingUserImagesSettings;
		private ManagementExecutionLogSettings managementExecutionLogSettings;
		private BrowsingColumnsSettings browsingColumnsSettings;
		private BrowsingNavigationSettings browsingNavigationSettings;
		private HomePageHeaderSettings homePageHeaderSettings;
		private HomePageContentSettings homePageContentSettings;
		private HomePageCardsSettings homePageCardsSettings;
		private HomePageChartsSettings homePageChartsSettings;
		private BrowsingFilterOptionsSettings browsingFilterOptionsSettings;
		private ActionsSettings actionsSettings;
		private ManagementFormsViewsSettings managementFormsViewsSettings;
		private ManagementOperationsSettings managementOperationsSettings;
		private SearchSettings searchSettings;
		private ReportsSettings reportsSettings;
		private MouseoverPopupSettings mouseoverPopupSettings;
		private QuickSelectFilterSettings quickSelectFilterSettings;

		#endregion Private Data Members

		#region WebUIConfigurationParameters Implementation

		/// <inheritdoc/>
		public override WebUIConfigurationType ConfigurationType
		{
			// This must match WebUITypeConfiguration.ConfigurationType, so parameters and
			// configuration stay paired by type.
			get { return WebUIConfigurationType.WebUIType; }
		}

		#endregion WebUIConfigurationParameters Implementation

		#region Properties

		/// <summary>
		/// Gets or sets the WebUI type display name.
		/// </summary>
		/// <value>The display name string. The value of <c>null</c> indicates that a default display name should be displayed.</value>
		public string DisplayName
		{
			get { return displayName; }
			set { displayName = value; }
		}

		/// <summary>
		/// Gets or sets the priority.
		/// </summary>
		/// <value>The priority. Default value is <c>0</c>.</value>
		public int? Priority
		{
			// Priority has no range check. Any int value, including a negative one, is passed
			// through.
			get { return priority; }
			set { priority = value; }
		}

		#region Management

		/// <summary>
		/// Gets or sets the management operations settings.
		/// </summary>
		/// <value>The management operations settings.</value>
		public ManagementOperationsSettings ManagementOperationsSettings
		{
			get { return managementOperationsSettings; }
			set { managementOperationsSettings = value; }
		}

		/// <summary>
		/// Gets or sets the management forms and views settings.
		/// </summary>
		/// <value>The management forms and views settings.</value>
		public ManagementFormsViewsSettings ManagementFormsViewsSettings
		{
			// ManagementFormsViewsSettings is disposable. The object assigned here is handed on to
			// the configuration without being copied.
			get { return managementFormsViewsSettings; }
			set { managementFormsViewsSettings = value; }
		}

		#endregion Management

		/// <summary>
		/// Gets or sets the page footer settings.
		/// </summary>
		/// <value>The page footer settings.</value>
		public PageFooterSettings PageFooterSettings
		{
			get { return pageFooterSettings; }
			set { pageFooterSettings = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether search is enabled.
		/// </summary>
		/// <value><c>true</c> if search is enabled; otherwise <c>false</c>.</value>
		public bool? SearchEnabled
		{
			get { return searchEnabled; }
			set { searchEnabled = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether reports are enabled.
		/// </summary>
		/// <value><c>true</c> if reports are enabled; otherwise <c>false</c>.</value>
		public bool? ReportsEnabled
		{
			get { return reportsEnabled; }
			set { reportsEnabled = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether custom WebUI and component settings
		/// should be used instead of common settings on the sign-in page.
		/// </summary>
		/// <value><c>true</c> if custom settings are enabled; otherwise <c>false</c>.</value>
		public bool? SignInUseCommonSettingsEnabled
		{
			// The name and the summary describe this flag the opposite way round. Callers should
			// read it as the stored boolean, with null treated as false.
			get { return signInUseCommonSettingsEnabled; }
			set { signInUseCommonSettingsEnabled = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the home page is enabled.
		/// </summary>
		/// <value><c>true</c> if the home page is enabled; otherwise, <c>false</c>.</value>
		public bool? HomePageEnabled
		{
			get { return homePageEnabled; }
			set { homePageEnabled = value; }
		}

		/// <summary>
		/// Gets or sets the actions settings.
		/// </summary>
		/// <value>The actions settings.</value>
		public ActionsSettings ActionsSettings
		{
			get { return actionsSettings; }
			set { actionsSettings = value; }
		}

		#region Browsing

		/// <summary>
		/// Gets or sets the browsing filter options settings.
		/// </summary>
		/// <value>The browsing filter options settings.</value>
		public BrowsingFilterOptionsSettings BrowsingFilterOptionsSettings
		{
			get { return browsingFilterOptionsSettings; }
			set { browsingFilterOptionsSettings = value; }
		}

		/// <summary>
		/// Gets or sets the mouseover popup settings.
		/// </summary>
		/// <value>The mouseover popup settings.</value>
		public MouseoverPopupSettings MouseoverPopupSettings
		{
			get { return mouseoverPopupSettings; }
			set { mouseoverPopupSettings = value; }
		}

		/// <summary>
		/// Gets or sets the quick select filter settings.
		/// </summary>
		/// <value>The quick select filter settings.</value>
		public QuickSelectFilterSettings QuickSelectFilterSettings
		{
			get { return quickSelectFilterSettings; }
			set { quickSelectFilterSettings = value; }
		}

		#endregion Browsing

		#region Home Page

		/// <summary>
		/// Gets or sets the charts settings.
		/// </summary>
		/// <value>The charts settings.</value>
		public HomePageChartsSettings HomePageChartsSettings
		{
			get { return homePageChartsSettings; }
			set { homePageChartsSettings = value; }
		}

		/// <summary>
		/// Gets or sets the content settings.
		/// </summary>
		/// <value>The content settings.</value>
		public HomePageContentSettings HomePageContentSettings
		{
			get { return homePageContentSettings; }
			set { homePageContentSettings = value; }
		}

		/// <summary>
		/// Gets or sets the cards settings.
		/// </summary>
		/// <value>The cards settings.</value>
		public HomePageCardsSettings HomePageCardsSettings
		{
			get { return homePageCardsSettings; }
			set { homePageCardsSettings = value; }
		}

		/// <summary>
		/// Gets or sets the header settings.
		/// </summary>
		/// <value>The header settings.</value>
		public HomePageHeaderSettings HomePageHeaderSettings
		{
			get { return homePageHeaderSettings; }
			set { homePageHeaderSettings = value; }
		}

		#endregion Home Page

		/// <summary>
		/// Gets or sets the browsing navigation settings.
		/// </summary>
		/// <value>The navigation settings.</value>
		public BrowsingNavigationSettings BrowsingNavigationSettings
		{
			get { return browsingNavigationSettings; }
			set { browsingNavigationSettings = value; }
		}

		/// <summary>
		/// Gets or sets the browsing basic columns settings.
		/// </summary>
		/// <value>The basic columns settings.</value>
		public BrowsingColumnsSettings BrowsingColumnsSettings
		{
			get { return browsingColumnsSettings; }
			set { browsingColumnsSettings = value; }
		}

		/// <summary>
		/// Gets or sets the management execution log settings.
		/// </summary>
		/// <value>The management execution log settings.</value>
		public ManagementExecutionLogSettings ManagementExecutionLogSettings
		{
			get { return managementExecutionLogSettings; }
			set { managementExecutionLogSettings = value; }
		}

		/// <summary>
		/// Gets or sets the browsing user images settings.
		/// </summary>
		/// <value>The user images settings.</value>
		public BrowsingUserImagesSettings BrowsingUserImagesSettings
		{
			get { return browsingUserImagesSettings; }
			set { browsingUserImagesSettings = value; }
		}

		/// <summary>
		/// Gets or sets the browsing account password status settings.
		/// </summary>
		/// <value>The account password status settings.</value>
		public BrowsingAccountPasswordStatusSettings BrowsingAccountPasswordStatusSettings
		{
			get { return browsingAccountPasswordStatusSettings; }
			set { browsingAccountPasswordStatusSettings = value; }
		}

		/// <summary>
		/// Gets or sets the components settings.
		/// </summary>
		/// <value>The components settings.</value>
		public ComponentsSettings ComponentsSettings
		{
			get { return componentsSettings; }
			set { componentsSettings = value; }
		}

		/// <summary>
		/// Gets or sets the access control settings for users.
		/// </summary>
		/// <value>The access control settings for users.</value>
		public AccessControlSettings AccessControlForUsers
		{
			// If this is left null, the configuration falls back to allowing all users, so leaving
			// it unset does not deny access.
			get { return accessControlForUsers; }
			set { accessControlForUsers = value; }
		}

		/// <summary>
		/// Gets or sets the search settings.
		/// </summary>
		/// <value>The search settings.</value>
		public SearchSettings SearchSettings
		{
			get { return searchSettings; }
			set { searchSettings = value; }
		}

		/// <summary>
		/// Gets or sets the reports settings.
		/// </summary>
		/// <value>The reports settings.</value>
		public ReportsSettings ReportsSettings
		{
			get { return reportsSettings; }
			set { reportsSettings = value; }
		}

		#endregion Properties
	}
}
