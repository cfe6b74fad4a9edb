namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Operations;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
    using Daldalio.Adaxes.Web.Core.Localization;
    using System;

    /// <summary>
    /// Represents an immutable snapshot of Web UI configuration of 'WebUI type' type.
    /// </summary>
    public sealed class WebUITypeConfigurationSnapshot : WebUIConfigurationSnapshot
    {
        /// <summary>
        /// The key for the resource <see cref="Web.Core.Localization.LocalizedString"/> of the configuration's display name.
        /// </summary>
        public const string DisplayNameResourceKey = "Configuration.WebUIDisplayName";

        /// <summary>
        /// Assigned only in the constructor and exposed read-only, so every snapshot holds a
        /// non-null access-control value.
        /// </summary>
        private AccessControlSettings accessControlForUsers;
        private readonly Guid id;
        private readonly int priority;

        private ComponentsSettings componentsSettings;
        private BrowsingAccountPasswordStatusSettings browsingAccountPasswordStatusSettings;

        private BrowsingUserImagesSettings browsingUserImagesSettings;

        private BrowsingColumnsSettings browsingColumnsSettings;
        private BrowsingNavigationSettings browsingNavigationSettings;
        private BrowsingFilterOptionsSettings browsingFilterOptionsSettings;

        private ManagementFormsViewsSettings managementFormsViewsSettings;
        private ManagementOperationsSettings managementOperationsSettings;
        private ManagementExecutionLogSettings managementExecutionLogSettings;

        private HomePageHeaderSettings homePageHeaderSettings;
        private HomePageContentSettings homePageContentSettings;
        private HomePageCardsSettings homePageCardsSettings;
        private HomePageChartsSettings homePageChartsSettings;

        private ActionsSettings actionsSettings;

        private PageFooterSettings pageFooterSettings;
        private readonly string displayName;
        private readonly bool reportsEnabled;
        private readonly bool searchEnabled;
        private readonly bool homePageEnabled;
        private readonly bool signInUseCommonSettingsEnabled;

        private SearchSettings searchSettings;
        private ReportsSettings reportsSettings;
        private MouseoverPopupSettings mouseoverPopupSettings;
        private QuickSelectFilterSettings quickSelectFilterSettings;
        private DesignThemeSettings designThemeSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebUITypeConfigurationSnapshot"/> class.
        /// </summary>
        /// <param name="id">The ID of the configuration.</param>
        /// <param name="parameters">The parameters used to build the configuration.</param>
        /// <param name="translations">The localized configuration strings.</param>
        /// <param name="initialBuiltInConfigurationId">The ID of the built-in configuration that is used to initialize.</param>
        public WebUITypeConfigurationSnapshot(Guid id, WebUITypeConfigurationParameters parameters, TranslationCollection translations, string initialBuiltInConfigurationId)
            : base(parameters, translations, initialBuiltInConfigurationId)
        {
            // The base constructor runs first, so if parameters is null the base constructor sees
            // that null before this check throws.
            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            this.id = id;
            // An unset priority becomes 0, the same value the parameters class documents as its
            // default.
            this.priority = parameters.Priority.HasValue ? parameters.Priority.Value : 0;
            this.displayName = parameters.DisplayName;
            // A null flag counts as false, so reports, home page, search and common sign-in
            // settings all stay off unless they are set explicitly to true.
            this.reportsEnabled = parameters.ReportsEnabled.HasValue && parameters.ReportsEnabled.Value;
            this.homePageEnabled = parameters.HomePageEnabled.HasValue && parameters.HomePageEnabled.Value;
            this.searchEnabled = parameters.SearchEnabled.HasValue && parameters.SearchEnabled.Value;
            this.signInUseCommonSettingsEnabled = parameters.SignInUseCommonSettingsEnabled.HasValue && parameters.SignInUseCommonSettingsEnabled.Value;

            // Each settings group below follows the same rule: a value supplied in the parameters
            // is kept as the same reference, and a missing one is replaced with a built-in
            // default. After the constructor no settings field is null.
            if (parameters.AccessControlForUsers != null)
            {
                this.accessControlForUsers = parameters.AccessControlForUsers;
            }
            else
            {
                // When no access control is given, the default is an allowed-for setting whose two
                // lists are null.
                this.accessControlForUsers = new AccessControlSettings(ADM_WEBUI_ACCESSCONTROLTYPE_ENUM.ADM_WEBUI_ACCESSCONTROLTYPE_ALLOWEDFOR, null, null);
            }

            if (parameters.ComponentsSettings != null)
            {
                this.componentsSettings = parameters.ComponentsSettings;
            }
            else
            {
                // The default components settings have every flag off and the password
                // self-service prompt frequency set to always.
                this.componentsSettings = new ComponentsSettings(false, false, false, false, ADM_WEBUI_USERPSSPROMPTFREQUENCY_ENUM.ADM_WEBUI_USERPSSPROMPTFREQUENCY_ALWAYS, false,
                                                                 false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, new PasswordSelfServiceComponentSettings(false, false, false,
                                                                 new CustomMessage(false, null)));
            }

            if (parameters.BrowsingAccountPasswordStatusSettings != null)
            {
                this.browsingAccountPasswordStatusSettings = parameters.BrowsingAccountPasswordStatusSettings;
            }
            else
            {
                // The default hides the password status. Both numeric thresholds are zero, with
                // expiry measured in days.
                this.browsingAccountPasswordStatusSettings = new BrowsingAccountPasswordStatusSettings(false, ADM_WEBUI_ACCOUNT_PASSWORD_STATUSES_ENUM.ADM_WEBUI_HAS_PASSWORD_EXPIRES_IN_DAYS, 0, 0);
            }

            if (parameters.BrowsingUserImagesSettings != null)
            {
                this.browsingUserImagesSettings = parameters.BrowsingUserImagesSettings;
            }
            else
            {
                this.browsingUserImagesSettings = new BrowsingUserImagesSettings(false, false, null);
            }

            if (parameters.BrowsingColumnsSettings != null)
            {
                this.browsingColumnsSettings = parameters.BrowsingColumnsSettings;
            }
            else
            {
                // With null column sets and a zero count, the default leaves columns undefined.
                // Going by the property's documentation, the columns are then obtained from the
                // transport.
                this.browsingColumnsSettings = new BrowsingColumnsSettings(null, null, 0);
            }

            if (parameters.BrowsingNavigationSettings != null)
            {
                this.browsingNavigationSettings = parameters.BrowsingNavigationSettings;
            }
            else
            {
                this.browsingNavigationSettings = new BrowsingNavigationSettings(false, false, false, false, false, false, null, false, false, false, false);
            }

            if (parameters.BrowsingFilterOptionsSettings != null)
            {
                this.browsingFilterOptionsSettings = parameters.BrowsingFilterOptionsSettings;
            }
            else
            {
                this.browsingFilterOptionsSettings = new BrowsingFilterOptionsSettings(null, false, null);
            }

            if (parameters.ManagementFormsViewsSettings != null)
            {
                this.managementFormsViewsSettings = parameters.ManagementFormsViewsSettings;
            }
            else
            {
                this.managementFormsViewsSettings = new ManagementFormsViewsSettings(null);
            }

            if (parameters.ManagementOperationsSettings != null)
            {
                this.managementOperationsSettings = parameters.ManagementOperationsSettings;
            }
            else
            {
                // The default uses empty arrays rather than null, so callers can enumerate
                // operations and custom commands without checking for null. The final flag is
                // true.
                this.managementOperationsSettings = new ManagementOperationsSettings(Array.Empty<OperationConfiguration>(), new CustomCommandsSettings(Array.Empty<CustomCommandOperationConfiguration>(), true));
            }

            if (parameters.ManagementExecutionLogSettings != null)
            {
                this.managementExecutionLogSettings = parameters.ManagementExecutionLogSettings;
            }
            else
            {
                // The default shows the execution log in a single row and collapsed.
                this.managementExecutionLogSettings = new ManagementExecutionLogSettings(ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_ENUM.ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_SINGLEROW, ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM.ADM_WEBUI_EXECUTIONLOGEXPANDMODE_COLLAPSED);
            }

            if (parameters.HomePageHeaderSettings != null)
            {
                this.homePageHeaderSettings = parameters.HomePageHeaderSettings;
            }
            else
            {
                this.homePageHeaderSettings = new HomePageHeaderSettings(false);
            }

            if (parameters.HomePageContentSettings != null)
            {
                this.homePageContentSettings = parameters.HomePageContentSettings;
            }
            else
            {
                this.homePageContentSettings = new HomePageContentSettings(null);
            }

            if (parameters.HomePageCardsSettings != null)
            {
                this.homePageCardsSettings = parameters.HomePageCardsSettings;
            }
            else
            {
                // In the default change-password pane, 7 and 3 are passed as its two numeric
                // settings. All four home page panes are turned off.
                this.homePageCardsSettings = new HomePageCardsSettings(new PasswordSelfServicePaneSettings(false, false), new ChangePasswordPaneSettings(false, 7, 3, false, false), new HomePagePaneSettings(false), new HomePagePaneSettings(false));
            }

            if (parameters.HomePageChartsSettings != null)
            {
                this.homePageChartsSettings = parameters.HomePageChartsSettings;
            }
            else
            {
                this.homePageChartsSettings = new HomePageChartsSettings(false, null);
            }

            if (parameters.ActionsSettings != null)
            {
                this.actionsSettings = parameters.ActionsSettings;
            }
            else
            {
                this.actionsSettings = new ActionsSettings(null, null, new MyApprovalsRequestsSettings(false, false, false, false, false, false, false));
            }

            if (parameters.PageFooterSettings != null)
            {
                this.pageFooterSettings = parameters.PageFooterSettings;
            }
            else
            {
                this.pageFooterSettings = new PageFooterSettings(false, null);
            }

            if (parameters.SearchSettings != null)
            {
                this.searchSettings = parameters.SearchSettings;
            }
            else
            {
                this.searchSettings = new SearchSettings(null, null, null, null, null);
            }

            if (parameters.MouseoverPopupSettings != null)
            {
                this.mouseoverPopupSettings = parameters.MouseoverPopupSettings;
            }
            else
            {
                // Each call builds a new default mouseover instance, so changes to one snapshot
                // never reach the defaults of another.
                this.mouseoverPopupSettings = WebUITypeConfigurationSettingsHelper.CreateDefaultMouseoverPopupSettings();
            }

            if (parameters.DesignThemeSettings != null)
            {
                this.designThemeSettings = parameters.DesignThemeSettings;
            }
            else
            {
                // The design theme is the only group whose default flag is true.
                this.designThemeSettings = new DesignThemeSettings(true);
            }

            if (parameters.ReportsSettings != null)
            {
                this.reportsSettings = parameters.ReportsSettings;
            }
            else
            {
                // In the default reports settings, both visibility modes are visible-for-read and
                // every flag is off.
                this.reportsSettings = new ReportsSettings(false, ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM.ADM_WEBUI_REPORTS_VISIBILITY_MODE_VISIBLE_FOR_READ, null, false, ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM.ADM_WEBUI_REPORTS_VISIBILITY_MODE_VISIBLE_FOR_READ, null, false, false, false, false);
            }

            if (parameters.QuickSelectFilterSettings != null)
            {
                this.quickSelectFilterSettings = parameters.QuickSelectFilterSettings;
            }
            else
            {
                this.quickSelectFilterSettings = new QuickSelectFilterSettings(null, null);
            }
        }

        /// <inheritdoc />
        public override WebUIConfigurationType ConfigurationType
        {
            get { return WebUIConfigurationType.WebUIType; }
        }

        /// <inheritdoc />
        public override string DisplayName
        {
            get
            {
                // The display name is resolved in order: an explicit name first, then the
                // translated default for this Id, and finally the generated Name. Empty strings
                // count as absent at each step.
                if (!string.IsNullOrEmpty(this.displayName))
                {
                    return this.displayName;
                }

                string builtInConfigurationDisplayName = WebInterface.WebInterfaceConfigurationBase.GetWebInterfaceDefaultDisplayName(this.id);

                if (!string.IsNullOrEmpty(builtInConfigurationDisplayName))
                {
                    return builtInConfigurationDisplayName;
                }

                return this.Name;
            }
        }

        /// <inheritdoc/>
        public override void MakeReadOnly()
        {
            // Freezing the base alone would leave the forms and views settings mutable, so they
            // are frozen here as well. Other settings groups are not frozen by this method.
            base.MakeReadOnly();
            this.managementFormsViewsSettings.MakeReadOnly();
        }

        /// <summary>
        /// Gets the ID of the configuration.
        /// </summary>
        /// <value><see cref="Guid"/></value>
        /// <remarks>
        /// The ID is different than <see cref="WebUIConfigurationSnapshot.Name"/>. The name corresponds to an automatically generated unique ID
        /// which is used to display properties in hierarchical forms. The configuration ID corresponds to the Web UI configuration
        /// unique identifier and is used to stored display names in translations.
        /// </remarks>
        public Guid Id
        {
            get { return this.id; }
        }

        /// <summary>
        /// Gets the priority of the configuration.
        /// </summary>
        /// <value><see cref="int"/></value>
        public int Priority
        {
            get { return this.priority; }
        }

        /// <summary>
        /// Gets the access control for user session.
        /// </summary>
        /// <value><see cref="Base.AccessControlSettings"/></value>
        public AccessControlSettings AccessControlForUsers
        {
            get { return this.accessControlForUsers; }
        }

        /// <summary>
        /// Gets the components settings.
        /// </summary>
        /// <value><see cref="WebUI.ComponentsSettings"/></value>
        public ComponentsSettings ComponentsSettings
        {
            get { return this.componentsSettings; }
        }

        /// <summary>
        /// Gets a value indicating Account Password Status revealing settings.
        /// </summary>
        /// <value><see cref="BrowsingAccountPasswordStatusSettings"/></value>
        public BrowsingAccountPasswordStatusSettings BrowsingAccountPasswordStatusSettings
        {
            get { return this.browsingAccountPasswordStatusSettings; }
        }

        /// <summary>
        /// Gets a value indicating whether and when user images are loaded.
        /// </summary>
        /// <value><see cref="Browsing.BrowsingUserImagesSettings"/></value>
        public BrowsingUserImagesSettings BrowsingUserImagesSettings
        {
            get { return this.browsingUserImagesSettings; }
        }

        /// <summary>
        /// Gets  information about what columns are displayed for a child objects view.
        /// </summary>
        /// <value>Returns array of <see cref="WebUI.Browsing.ColumnSettings"/> objects. SearchResults property is not <b>null</b> only when a child objects browsing view is configured. null SearchResults
        /// indicates that the columns set must be obtained from the transport itself.</value>
        public BrowsingColumnsSettings BrowsingColumnsSettings
        {
            // Only some of the settings groups have setters. Each setter throws once the snapshot
            // is read-only, so replacements must happen before MakeReadOnly is called.
            get { return this.browsingColumnsSettings; }
            set
            {
                EnsureNotReadOnly();
                this.browsingColumnsSettings = value;
            }
        }

        /// <summary>
        /// Gets the columns info of herarchy browser for child objects
        /// </summary>
        /// <value><see cref="BrowsingNavigationSettings"/></value>
        public BrowsingNavigationSettings BrowsingNavigationSettings
        {
            get { return this.browsingNavigationSettings; }
        }

        /// <summary>
        /// Gets available filter options of the child objects browsing view.
        /// </summary>
        /// <value><see cref="Browsing.BrowsingFilterOptionsSettings"/></value>
        public BrowsingFilterOptionsSettings BrowsingFilterOptionsSettings
        {
            get { return this.browsingFilterOptionsSettings; }
            set
            {
                EnsureNotReadOnly();
                this.browsingFilterOptionsSettings = value;
            }
        }

        /// <summary>
        /// Object mouseover settings.
        /// </summary>
        /// <value><see cref="MouseoverPopupSettings"/></value>
        public MouseoverPopupSettings MouseoverPopupSettings
        {
            get { return this.mouseoverPopupSettings; }
            set
            {
                this.EnsureNotReadOnly();

                this.mouseoverPopupSettings = value;
            }
        }

        /// <summary>
        /// Gets and sets a value indicating what Quick Select filter will be loaded for each user by default.
        /// </summary>
        /// <value><see cref="Browsing.QuickSelectFilterSettings"/></value>
        public QuickSelectFilterSettings QuickSelectFilterSettings
        {
            get
            {
                return this.quickSelectFilterSettings;
            }
            set
            {
                this.EnsureNotReadOnly();

                this.quickSelectFilterSettings = value;
            }
        }

        /// <summary>
        /// Gets available forms and views for an object.
        /// </summary>
        /// <value><see cref="WebUI.ManagementFormsViewsSettings"/></value>
        public ManagementFormsViewsSettings ManagementFormsViewsSettings
        {
            get { return this.managementFormsViewsSettings; }
        }

        /// <summary>
        /// Gets available operations to perform on an object.
        /// </summary>
        /// <value><see cref="WebUI.ManagementOperationsSettings"/></value>
        public ManagementOperationsSettings ManagementOperationsSettings
        {
            get
            {
                return this.managementOperationsSettings;
            }
            set
            {
                EnsureNotReadOnly();
                this.managementOperationsSettings = value;
            }
        }

        /// <summary>
        /// Gets information about the execution log of the operation progress and results.
        /// </summary>
        /// <value><see cref="Management.ExecutionLogSettings"/></value>
        public ManagementExecutionLogSettings ManagementExecutionLogSettings
        {
            get { return this.managementExecutionLogSettings; }
        }

        /// <summary>
        /// Gets information about home page header.
        /// </summary>
        /// <value><see cref="HomePage.HomePageHeaderSettings"/></value>
        public HomePageHeaderSettings HomePageHeaderSettings
        {
            get { return this.homePageHeaderSettings; }
        }

        /// <summary>
        /// Gets information about home page document content.
        /// </summary>
        /// <value><see cref="HomePage.HomePageContentSettings"/></value>
        public HomePageContentSettings HomePageContentSettings
        {
            get { return this.homePageContentSettings; }
        }

        /// <summary>
        /// Gets information about home page cards to display.
        /// </summary>
        /// <value><see cref="HomePage.HomePageCardsSettings"/></value>
        public HomePageCardsSettings HomePageCardsSettings
        {
            get { return this.homePageCardsSettings; }
        }

        /// <summary>
        /// Gets information about home page charts to display.
        /// </summary>
        /// <value><see cref="HomePage.HomePageChartsSettings"/></value>
        public HomePageChartsSettings HomePageChartsSettings
        {
            get { return this.homePageChartsSettings; }
        }

        /// <summary>
        /// Gets properties of the Actions view.
        /// </summary>
        /// <value><see cref="ActionsSettings"/></value>
        public ActionsSettings ActionsSettings
        {
            get { return this.actionsSettings; }
            set
            {
                EnsureNotReadOnly();
                this.actionsSettings = value;
            }
        }

        /// <summary>
        /// Gets configuration of the footer displayed on the webpage bottom.
        /// </summary>
        /// <value><see cref="PageFooterSettings"/></value>
        public PageFooterSettings PageFooterSettings
        {
            get { return this.pageFooterSettings; }
        }

        /// <summary>
        /// Gets value indicating whether hierarchy reports are enabled.
        /// </summary>
        /// <value>
        /// <b>true</b> if reports are enabled; otherwise, <b>false</b>.
        /// </value>
        public bool ReportsEnabled
        {
            get { return this.reportsEnabled; }
        }

        /// <summary>
        /// Gets value indicating whether search is enabled.
        /// </summary>
        /// <value>
        /// <b>true</b> if search is enabled; otherwise, <b>false</b>.
        /// </value>
        public bool SearchEnabled
        {
            get { return this.searchEnabled; }
        }

        /// <summary>
        /// Gets value indicating whether home page is enabled.
        /// </summary>
        /// <value>
        /// <b>true</b> if home page is enabled; otherwise, <b>false</b>.
        /// </value>
        public bool HomePageEnabled
        {
            get { return this.homePageEnabled; }
        }

        /// <summary>
        /// Gets value indicating whether common settings for the sigh-in page are enabled.
        /// </summary>
        /// <value>
        /// <b>true</b> if common settings are enabled; otherwise, <b>false</b>.
        /// </value>
        public bool SignInUseCommonSettingsEnabled
        {
            get { return this.signInUseCommonSettingsEnabled; }
        }

        /// <summary>
        /// Gets properties of Search view.
        /// </summary>
        /// <value><see cref="WebUI.SearchSettings"/></value>
        public SearchSettings SearchSettings
        {
            get { return this.searchSettings; }
        }

        /// <summary>
        /// Gets reports visibility and some other related settings.
        /// </summary>
        /// <value><see cref="ReportsSettings"/></value>
        public ReportsSettings ReportsSettings
        {
            get { return this.reportsSettings; }
        }

        /// <summary>
        /// Gets a value indicating web ui design theme settings .
        /// </summary>
        /// <value><see cref="WebUI.DesignThemeSettings"/></value>
        public DesignThemeSettings DesignThemeSettings
        {
            get
            {
                return this.designThemeSettings;
            }
            set
            {
                EnsureNotReadOnly();
                this.designThemeSettings = value;
            }
        }
    }
}
