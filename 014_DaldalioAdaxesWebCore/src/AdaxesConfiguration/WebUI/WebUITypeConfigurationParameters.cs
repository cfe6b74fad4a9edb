namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Operations;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;

    /// <summary>
    /// Represents the settings of a Web UI configuration of 'WebUI type' type.
    /// </summary>
    public class WebUITypeConfigurationParameters : WebUIConfigurationParameters
    {
        /// <summary>
        /// Every member of this class is nullable or a reference. Null means the setting was not
        /// given, and the snapshot replaces it with a default.
        /// </summary>
        private string displayName;
        private int? priority;
        private bool? reportsEnabled;
        private bool? searchEnabled;
        private bool? homePageEnabled;
        private bool? signInUseCommonSettingsEnabled;

        private PageFooterSettings pageFooterSettings;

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
        private DesignThemeSettings designThemeSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebUITypeConfigurationParameters"/> class.
        /// </summary>
        public WebUITypeConfigurationParameters()
        {
        }

        /// <inheritdoc />
        public override WebUIConfigurationType ConfigurationType
        {
            get { return WebUIConfigurationType.WebUIType; }
        }

        /// <summary>
        /// Gets and sets the display name.
        /// </summary>
        /// <value><see cref="string"/></value>
        public string DisplayName
        {
            get { return this.displayName; }
            set { this.displayName = value; }
        }

        /// <summary>
        /// Gets and sets the priority of the Web UI configuration.
        /// </summary>
        /// <value><see cref="int"/></value>
        /// <remarks>
        /// By default it is <b>0</b>.
        /// </remarks>
        public int? Priority
        {
            // Null means not set, and the snapshot then uses 0.
            get { return this.priority; }
            set { this.priority = value; }
        }

        /// <summary>
        /// Gets and sets available operations to perform on an object.
        /// </summary>
        /// <value><see cref="ManagementOperationsSettings"/></value>
        public ManagementOperationsSettings ManagementOperationsSettings
        {
            get { return this.managementOperationsSettings; }
            set { this.managementOperationsSettings = value; }
        }

        /// <summary>
        /// Gets and sets available forms and views for an object.
        /// </summary>
        /// <value><see cref="ManagementFormsViewsSettings"/></value>
        public ManagementFormsViewsSettings ManagementFormsViewsSettings
        {
            get { return this.managementFormsViewsSettings; }
            set { this.managementFormsViewsSettings = value; }
        }

        /// <summary>
        /// Gets and sets the footer settings on the webpage bottom.
        /// </summary>
        /// <value><see cref="PageFooterSettings"/></value>
        public PageFooterSettings PageFooterSettings
        {
            get { return this.pageFooterSettings; }
            set { this.pageFooterSettings = value; }
        }

        /// <summary>
        /// Gets and sets value indicating whether search is enabled.
        /// </summary>
        /// <value><see cref="Nullable{T}"/>of <see cref="bool"/></value>
        /// <remarks>
        /// By default it is <b>null</b> (not set).
        /// </remarks>
        public bool? SearchEnabled
        {
            // The snapshot treats both null and false as disabled.
            get { return this.searchEnabled; }
            set { this.searchEnabled = value; }
        }

        /// <summary>
        /// Gets and sets value indicating whether hierarchy reports are enabled.
        /// </summary>
        /// <value><see cref="Nullable{T}"/>of <see cref="bool"/></value>
        /// <remarks>
        /// By default it is <b>null</b> (not set).
        /// </remarks>
        public bool? ReportsEnabled
        {
            get { return this.reportsEnabled; }
            set { this.reportsEnabled = value; }
        }

        /// <summary>
        /// Gets and sets value indicating whether common settings for the sigh-in page are enabled.
        /// </summary>
        /// <value><see cref="Nullable{T}"/>of <see cref="bool"/></value>
        /// <remarks>
        /// By default it is <b>null</b> (not set).
        /// </remarks>
        public bool? SignInUseCommonSettingsEnabled
        {
            get { return this.signInUseCommonSettingsEnabled; }
            set { this.signInUseCommonSettingsEnabled = value; }
        }

        /// <summary>
        /// Gets and sets value indicating whether home page is enabled.
        /// </summary>
        /// <value><see cref="Nullable{T}"/>of <see cref="bool"/></value>
        /// <remarks>
        /// By default it is <b>null</b> (not set).
        /// </remarks>
        public bool? HomePageEnabled
        {
            get { return this.homePageEnabled; }
            set { this.homePageEnabled = value; }
        }

        /// <summary>
        /// Gets and sets the information about what actions are available in the Actions view.
        /// </summary>
        /// <value><see cref="ActionsSettings"/></value>
        /// <remarks>
        /// By default actions are available for users that can create objects and users with pending approval requests available
        /// for approval. It is only configurable via XML configurations.
        /// </remarks>
        public ActionsSettings ActionsSettings
        {
            // When this is null, the snapshot creates an actions settings object with null lists
            // and all approval-request flags off.
            get { return this.actionsSettings; }
            set { this.actionsSettings = value; }
        }

        /// <summary>
        /// Gets and sets available filter options of the child objects browsing view.
        /// </summary>
        /// <value><see cref="BrowsingFilterOptionsSettings"/></value>
        public BrowsingFilterOptionsSettings BrowsingFilterOptionsSettings
        {
            get { return this.browsingFilterOptionsSettings; }
            set { this.browsingFilterOptionsSettings = value; }
        }

        /// <summary>
        /// Gets and sets object mouseover settings.
        /// </summary>
        /// <value><see cref="MouseoverPopupSettings"/></value>
        /// <remarks>
        /// By default:
        /// - MouseoverEnabled: enabled
        /// - User.Properties: { mail, telephoneNumber, title, department, manager }
        /// - Contact.Properties: { mail, telephoneNumber, title, department, manager }
        /// - Computer.Properties: { operatingSystem, location, managedBy, dnsHostName }
        /// - Group.Properties: { }
        /// - BusinessUnit.Properties: { }
        /// - Container.Properties: { }
        /// - LinkedMailbox.Properties: { mail, msExchMasterAccountSid, homeMDB }
        /// - RoomMailbox.Properties: { physicalDeliveryOfficeName, msExchResourceCapacity, mail, telephoneNumber, publicDelegates }
        /// - EquipmentMailbox.Properties: { physicalDeliveryOfficeName, msExchResourceCapacity, publicDelegates }
        /// </remarks>
        public MouseoverPopupSettings MouseoverPopupSettings
        {
            get
            {
                // When this is null, the snapshot uses the helper's defaults, which match the list
                // in the remarks above.
                return this.mouseoverPopupSettings;
            }
            set
            {
                this.mouseoverPopupSettings = value;
            }
        }

        /// <summary>
        /// Gets and sets a value indicating what Quick Select filter will be loaded for each user by default.
        /// </summary>
        /// <value><see cref="Browsing.QuickSelectFilterSettings"/></value>
        /// Default: QuickSelectFilterObjects: User - Type: Type, Value: User; Contact - Type: Type, Value: Contact; QuickSelectFilterAttributes: mail - Type: TextOperator, TextOperator: Like, Value: %@%
        /// Default loading: FilterObjectsByTypeOrder: User, Container, Computer, Contact, Group.
        public QuickSelectFilterSettings QuickSelectFilterSettings
        {
            get
            {
                // When this is null, the snapshot falls back to a filter with both values null.
                return this.quickSelectFilterSettings;
            }
            set
            {
                this.quickSelectFilterSettings = value;
            }
        }

        /// <summary>
        /// Gets and sets information about what home page document content to display.
        /// </summary>
        /// <value><see cref="HomePageChartsSettings"/></value>
        public HomePageChartsSettings HomePageChartsSettings
        {
            get { return this.homePageChartsSettings; }
            set { this.homePageChartsSettings = value; }
        }

        /// <summary>
        /// Gets and sets information about what home page document content to display.
        /// </summary>
        /// <value><see cref="HomePageContentSettings"/></value>
        public HomePageContentSettings HomePageContentSettings
        {
            get { return this.homePageContentSettings; }
            set { this.homePageContentSettings = value; }
        }

        /// <summary>
        /// Gets and sets information about what home page cards to display.
        /// </summary>
        /// <value><see cref="HomePageCardsSettings"/></value>
        public HomePageCardsSettings HomePageCardsSettings
        {
            get { return this.homePageCardsSettings; }
            set { this.homePageCardsSettings = value; }
        }

        /// <summary>
        /// Gets and sets information about what home page header to display.
        /// </summary>
        /// <value><see cref="HomePageHeaderSettings"/></value>
        public HomePageHeaderSettings HomePageHeaderSettings
        {
            get { return this.homePageHeaderSettings; }
            set { this.homePageHeaderSettings = value; }
        }

        /// <summary>
        /// Gets and sets information about what columns are displayed for child objects of hierarchy containers.
        /// </summary>
        /// <value><see cref="BrowsingColumnsSettings"/></value>
        public BrowsingColumnsSettings BrowsingColumnsSettings
        {
            get { return this.browsingColumnsSettings; }
            set { this.browsingColumnsSettings = value; }
        }

        /// <summary>
        /// Gets and sets information about sidebar and item groups of hierarchy browser for child objects.
        /// </summary>
        /// <value><see cref="BrowsingNavigationSettings"/></value>
        public BrowsingNavigationSettings BrowsingNavigationSettings
        {
            get { return this.browsingNavigationSettings; }
            set { this.browsingNavigationSettings = value; }
        }

        /// <summary>
        /// Gets and sets information about settings of execution log which shows the progress and results of the operation. Is only enabled via XML configurations.
        /// </summary>
        /// <value><see cref="Management.ManagementExecutionLogSettings"/></value>
        /// <remarks>
        /// By default the display mode is set to show log messages in a single row and in collapsed mode, and control is always shown.
        /// </remarks>
        public ManagementExecutionLogSettings ManagementExecutionLogSettings
        {
            // When this is null, the snapshot uses a single-row, collapsed display.
            get { return this.managementExecutionLogSettings; }
            set { this.managementExecutionLogSettings = value; }
        }

        /// <summary>
        /// Gets and sets information about when user images are loaded.
        /// </summary>
        /// <value><see cref="Browsing.BrowsingUserImagesSettings"/></value>
        public BrowsingUserImagesSettings BrowsingUserImagesSettings
        {
            get { return this.browsingUserImagesSettings; }
            set { this.browsingUserImagesSettings = value; }
        }

        /// <summary>
        /// Gets and sets information about Account Password Status revealing settings.
        /// </summary>
        /// <value><see cref="Browsing.BrowsingAccountPasswordStatusSettings"/></value>
        /// <remarks>
        /// By default the settings are set to hide password status and show war.
        /// </remarks>
        public BrowsingAccountPasswordStatusSettings BrowsingAccountPasswordStatusSettings
        {
            // When this is null, the snapshot's default has the status display turned off and both
            // thresholds set to 0.
            get { return this.browsingAccountPasswordStatusSettings; }
            set { this.browsingAccountPasswordStatusSettings = value; }
        }

        /// <summary>
        /// Gets and sets the components settings.
        /// </summary>
        /// <value><see cref="WebUI.ComponentsSettings"/></value>
        public ComponentsSettings ComponentsSettings
        {
            // When this is null, the snapshot's default has every component flag off.
            get { return this.componentsSettings; }
            set { this.componentsSettings = value; }
        }

        /// <summary>
        /// Gets and sets access control for user session.
        /// </summary>
        /// <value><see cref="WebUI.AccessControlSettings"/></value>
        public AccessControlSettings AccessControlForUsers
        {
            get { return this.accessControlForUsers; }
            set { this.accessControlForUsers = value; }
        }

        /// <summary>
        /// Gets and sets properties of Search view.
        /// </summary>
        /// <value><see cref="WebUI.SearchSettings"/></value>
        public SearchSettings SearchSettings
        {
            get { return this.searchSettings; }
            set { this.searchSettings = value; }
        }

        /// <summary>
        /// Gets and sets reports visibility and some other related settings.
        /// </summary>
        /// <value>Returns <see cref="WebUI.ReportsSettings"/> object.</value>
        public ReportsSettings ReportsSettings
        {
            get { return this.reportsSettings; }
            set { this.reportsSettings = value; }
        }

        /// <summary>
        /// Gets and design theme settings.
        /// </summary>
        /// <value><see cref="WebUI.DesignThemeSettings"/></value>
        public DesignThemeSettings DesignThemeSettings
        {
            get { return this.designThemeSettings; }
            set { this.designThemeSettings = value; }
        }
    }
}
