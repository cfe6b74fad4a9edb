/*
 * Moves settings from a legacy web interface configuration into one web interface type
 * configuration object, and can also reset that object to defaults. MigrateCore handles a series
 * of setting groups, each inside its own SectionMark scope. For each group it reads the legacy
 * section, checks that the parts it needs exist, and takes the group object from target. A
 * dedicated migrator fills that object, and the object is then assigned back to target.
 * SetDefaultsCore follows the same read–change–assign pattern for the same groups, but it calls
 * SetDefaults and reads no source. After migration, WebUITypeSettingsHelper.NormalizeConfiguration
 * runs once across the whole target.
 */
using System;
using System.Web.Configuration;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;

using SourceWebInterfaceSection = Daldalio.Adaxes.Web.Migration.LegacyConfiguration.WebInterfaceSection;
using Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews;
using Daldalio.Adaxes.Web.Migration.Utils;


namespace Daldalio.Adaxes.Web.Migration.Migrators
{
    /// <summary>
    /// Class that provides migration of web interface principal table settings to web interface type configuration setting.
    /// </summary>
    internal class WebUITypeConfigurationMigrator : TopMigratorBase
    {
        /// <summary>
        /// The type configuration that every group is read from and written back to; both
        /// MigrateCore and SetDefaultsCore change it in place through its group properties.
        /// </summary>
        private IAdmWebUITypeConfiguration target;
        /// <summary>
        /// Name of the configuration being built, passed to ComponentsSettingsMigrator,
        /// BrowsingAccountPasswordStatusSettingsMigrator and the final normalization call; the
        /// groups that need the legacy name use sourceWebUISettings.SourceConfigName instead.
        /// </summary>
        private string configurationName;
        /// <summary>
        /// Used only by the NormalizeConfiguration call at the end of MigrateCore; SetDefaultsCore
        /// does not read it.
        /// </summary>
        private IAdmWebUIConfigurationContainer webUIConfigContainer;


        /// <summary>
        /// target and webUIConfigContainer must be non-null, or ArgumentNullException names the
        /// offending parameter; configurationName is stored without any check, so null reaches the
        /// migrators and the normalization call as is.
        /// </summary>
        public WebUITypeConfigurationMigrator(string configurationName, IAdmWebUITypeConfiguration target, IAdmWebUIConfigurationContainer webUIConfigContainer)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            if (webUIConfigContainer == null)
            {
                throw new ArgumentNullException("webUIConfigContainer");
            }

            this.target = target;
            this.configurationName = configurationName;
            this.webUIConfigContainer = webUIConfigContainer;
        }

        /// <summary>
        /// source must be a SourceWebuiSettings: another type makes the cast throw
        /// InvalidCastException, and null passes the cast but fails with NullReferenceException on
        /// the first WebUIConfiguration access. Groups run strictly in the order written, and an
        /// exception in one stops all later groups and skips normalization; the using blocks still
        /// dispose the marks that are open.
        /// </summary>
        protected override void MigrateCore(object source)
        {
            // Every group reads the "daldalio.adaxes/web.ui" section again through GetSection.
            // Only the access control group reads another section, "system.web/authorization".
            SourceWebuiSettings sourceWebUISettings = (SourceWebuiSettings)source;

            // Each using block disposes its SectionMark when the group ends, including when a
            // migrator throws, so marks are opened and closed in the same nesting as the groups.
            using (new SectionMark("ManagementFormsViewsSettings"))
            {
                // The section is cast directly rather than with as, so a section of another type
                // throws InvalidCastException, while a missing section yields null and the group
                // is skipped.
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");
                // The forms and views group runs only when the whole chain web.ui →
                // ManageActiveDirectorySettings → ObjectTypes exists; if any link is null,
                // target.ManagementFormsViewsSettings is left untouched.
                if (sourceWebInterfaceSection != null
                    && sourceWebInterfaceSection.ManageActiveDirectorySettings != null
                    && sourceWebInterfaceSection.ManageActiveDirectorySettings.ObjectTypes != null)
                {
                    IAdmWebUIManagementFormsViewsSettings settings = target.ManagementFormsViewsSettings;

                    // The migrator is built on settings.ObjectTypes, the collection inside the
                    // group object just read, so its changes land in that object and reach target
                    // only through the assignment below.
                    ObjectTypeConfigurationsCollectionMigrator objTypesMigrator =
                        new Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews.ObjectTypeConfigurationsCollectionMigrator(settings.ObjectTypes);

                    objTypesMigrator.Migrate(sourceWebInterfaceSection.ManageActiveDirectorySettings.ObjectTypes);

                    // Assigning the group back through the setter is the step that stores it on
                    // target; it happens after Migrate, so the values written are the migrated
                    // ones.
                    target.ManagementFormsViewsSettings = settings;
                }
            }

            // web.ui/bruteForceProtection
            using (new SectionMark("SignInBruteForceProtectionSettings"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");
                // The guard checks BruteForceProtection, but the migrator below receives the whole
                // web.ui section rather than that child element.
                if (sourceWebInterfaceSection != null
                    && sourceWebInterfaceSection.BruteForceProtection != null)
                {

                    IAdmWebUISignInBruteForceProtectionSettings settings = target.SignInBruteForceProtectionSettings;

                    SignInBruteForceProtectionSettingsMigrator migrator =
                        new SignInBruteForceProtectionSettingsMigrator(settings);

                    // Receives the whole section, so the migrator can read elements beyond
                    // BruteForceProtection.
                    migrator.Migrate(sourceWebInterfaceSection);
                    target.SignInBruteForceProtectionSettings = settings;
                }
            }

            // web.ui/signInOptions
            using (new SectionMark("SignInUsernameSettings"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");
                // The username group and the next group, sign-in page customization, both depend
                // on SignInOptions. If it is null, neither group changes target.
                if (sourceWebInterfaceSection != null && sourceWebInterfaceSection.SignInOptions != null)
                {
                    IAdmWebUISignInUsernameSettings settings = target.SignInUsernameSettings;

                    SignInUsernameSettingsMigrator migrator =
                        new SignInUsernameSettingsMigrator(settings);

                    // Unlike the next group, this migrator receives only the SignInOptions
                    // element.
                    migrator.Migrate(sourceWebInterfaceSection.SignInOptions);
                    target.SignInUsernameSettings = settings;
                }
            }

            // web.ui/signInOptions
            using (new SectionMark("SignInPageCustomizationSettings"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");
                // Same guard as the username group, but the customization migrator below is given
                // the whole web.ui section.
                if (sourceWebInterfaceSection != null && sourceWebInterfaceSection.SignInOptions != null)
                {
                    IAdmWebUISignInPageCustomizationSettings settings = target.SignInPageCustomizationSettings;

                    SignInPageCustomizationSettingsMigrator migrator =
                        new SignInPageCustomizationSettingsMigrator(settings);

                    migrator.Migrate(sourceWebInterfaceSection);
                    target.SignInPageCustomizationSettings = settings;
                }
            }


            // The logo group has no null guard and is not given the web.ui section; it runs on
            // every migration.
            using (new SectionMark("DesignLogoSettings"))
            {
                IAdmWebUIDesignLogoSettings settings = target.DesignLogoSettings;

                DesignLogoSettingsMigrator migrator =
                    new DesignLogoSettingsMigrator(settings);
                // Receives the whole SourceWebuiSettings rather than a configuration section, so
                // the migrator reads what it needs from the source settings itself.
                migrator.Migrate(sourceWebUISettings);

                target.DesignLogoSettings = settings;
            }


            // Like the logo group, the favicon group always runs and receives the whole
            // SourceWebuiSettings.
            using (new SectionMark("DesignFaviconSettings"))
            {
                IAdmWebUIDesignFaviconSettings settings = target.DesignFaviconSettings;

                DesignFaviconSettingsMigrator migrator =
                    new DesignFaviconSettingsMigrator(settings);
                // Any missing data has to be handled inside this migrator, because no guard here
                // skips the group.
                migrator.Migrate(sourceWebUISettings);

                target.DesignFaviconSettings = settings;
            }

            // web.ui/brandableUIElement/theme/*
            using (new SectionMark("DesignColorsSettings"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");
                // Colors are migrated only when BrandableUIElement is present, and that element,
                // not the section, is what the migrator receives.
                if (sourceWebInterfaceSection != null
                    && sourceWebInterfaceSection.BrandableUIElement != null)
                {
                    IAdmWebUIDesignColorsSettings settings = target.DesignColorsSettings;

                    DesignColorsSettingsMigrator migrator =
                        new DesignColorsSettingsMigrator(settings);
                    migrator.Migrate(sourceWebInterfaceSection.BrandableUIElement);

                    target.DesignColorsSettings = settings;
                }
            }

            // web.ui/helpAndSupport
            using (new SectionMark("HelpSupportLinkSettings"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");

                // Only the section itself is checked; any missing child elements are left for
                // HelpSupportLinkSettingsMigrator to deal with.
                if (sourceWebInterfaceSection != null)
                {
                    IAdmWebUIHelpSupportLinkSettings settings = target.HelpSupportLinkSettings;
                    HelpSupportLinkSettingsMigrator migrator =
                        new HelpSupportLinkSettingsMigrator(settings);

                    migrator.Migrate(sourceWebInterfaceSection);
                    target.HelpSupportLinkSettings = settings;
                }
            }

            // component settings
            using (new SectionMark("ComponentsSettings"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");

                // Runs whenever the web.ui section exists.
                if (sourceWebInterfaceSection != null)
                {
                    IAdmWebUIComponentsSettings settings =
                        this.target.ComponentsSettings;
                    // This migrator and the password status one are the only migrators given
                    // this.configurationName, the name of the configuration being built, rather
                    // than the legacy source name.
                    ComponentsSettingsMigrator migrator =
                        new ComponentsSettingsMigrator(configurationName, settings);

                    migrator.Migrate(sourceWebInterfaceSection);
                    this.target.ComponentsSettings = settings;
                }
            }

            // Default Password Status List Settings
            using (new SectionMark("BrowsingAccountPasswordStatusSettings"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");
                // Guarded only by the section's existence, like the components group.
                if (sourceWebInterfaceSection != null)
                {
                    IAdmWebUIBrowsingAccountPasswordStatusSettings settings = target.BrowsingAccountPasswordStatusSettings;
                    // Receives the same configurationName as the components migrator, with that
                    // name first and settings second.
                    BrowsingAccountPasswordStatusSettingsMigrator migrator =
                        new BrowsingAccountPasswordStatusSettingsMigrator(configurationName, settings);

                    migrator.Migrate(sourceWebInterfaceSection);
                    target.BrowsingAccountPasswordStatusSettings = settings;
                }
            }

            // web.ui/directoryGridView/userPhotos
            using (new SectionMark("BrowsingUserImagesSettings"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");

                // The user images group needs both DirectoryGridView and its UserPhotos element;
                // if either is null, BrowsingUserImagesSettings keeps whatever value target
                // already had.
                if (sourceWebInterfaceSection != null
                    && sourceWebInterfaceSection.DirectoryGridView != null
                    && sourceWebInterfaceSection.DirectoryGridView.UserPhotos != null)
                {
                    IAdmWebUIBrowsingUserImagesSettings settings =
                        target.BrowsingUserImagesSettings;
                    BrowsingUserImagesSettingsMigrator migrator =
                        new BrowsingUserImagesSettingsMigrator(settings);

                    // Only the UserPhotos element is passed, so this migrator cannot read other
                    // parts of the section.
                    migrator.Migrate(sourceWebInterfaceSection.DirectoryGridView.UserPhotos);
                    target.BrowsingUserImagesSettings = settings;
                }
            }

            using (new SectionMark("PageFooterSettings"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");

                // The footer group runs whenever the section exists and passes the whole section
                // on.
                if (sourceWebInterfaceSection != null)
                {
                            IAdmWebUIPageFooterSettings settings = target.PageFooterSettings;

                    PageFooterSettingsMigrator migrator =
                            new PageFooterSettingsMigrator(settings);

                            migrator.Migrate(sourceWebInterfaceSection);
                    target.PageFooterSettings = settings;
                }
            }
            // Columns configuration
            using (new SectionMark("BrowsingColumnsSettings"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");

                // Shares the DirectoryGridView parent with the user images group but needs its
                // Columns child; either group can run without the other.
                if (sourceWebInterfaceSection != null
                    && sourceWebInterfaceSection.DirectoryGridView != null
                    && sourceWebInterfaceSection.DirectoryGridView.Columns != null)
                {
                    IAdmWebUIBrowsingColumnsSettings settings = target.BrowsingColumnsSettings;
                    BrowsingColumnsSettingsMigrator migrator =
                        new BrowsingColumnsSettingsMigrator(settings);

                    // Only the Columns element is passed to the migrator.
                    migrator.Migrate(sourceWebInterfaceSection.DirectoryGridView.Columns);
                    target.BrowsingColumnsSettings = settings;
                }
            }

            // Navigation configuration
            using (new SectionMark("BrowsingNavigationSettings"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");

                // The navigation group and the filter options group below have the identical
                // guard, so both run or both are skipped depending on
                // BrowseActiveDirectorySettings.
                if (sourceWebInterfaceSection != null
                    && sourceWebInterfaceSection.ManageActiveDirectorySettings != null
                    && sourceWebInterfaceSection.ManageActiveDirectorySettings.BrowseActiveDirectorySettings != null)
                {
                    IAdmWebUIBrowsingNavigationSettings settings = target.BrowsingNavigationSettings;
                    BrowsingNavigationSettingsMigrator migrator =
                        new BrowsingNavigationSettingsMigrator(settings);

                    // The same BrowseActiveDirectorySettings element feeds both the navigation
                    // migrator and the filter options migrator.
                    migrator.Migrate(
                        sourceWebInterfaceSection.ManageActiveDirectorySettings.BrowseActiveDirectorySettings);

                    target.BrowsingNavigationSettings = settings;
                }
            }

            // Filters configuration
            using (new SectionMark("BrowsingFilterOptionsSettings"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");

                // Same guard as the navigation group above.
                if (sourceWebInterfaceSection != null
                    && sourceWebInterfaceSection.ManageActiveDirectorySettings != null
                    && sourceWebInterfaceSection.ManageActiveDirectorySettings.BrowseActiveDirectorySettings != null)
                {
                    IAdmWebUIBrowsingFilterOptionsSettings settings = target.BrowsingFilterOptionsSettings;
                    BrowsingFilterOptionsSettingsMigrator migrator =
                        new BrowsingFilterOptionsSettingsMigrator(settings);

                    migrator.Migrate(
                        sourceWebInterfaceSection.ManageActiveDirectorySettings.BrowseActiveDirectorySettings);

                    target.BrowsingFilterOptionsSettings = settings;
                }
            }

            using (new SectionMark("ManagementOperationsSettings"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");

                // Runs whenever the section exists.
                if (sourceWebInterfaceSection != null)
                {
                    IAdmWebUIManagementOperationsSettings settings = target.ManagementOperationsSettings;
                    // Given sourceWebUISettings.SourceConfigName, the legacy configuration name,
                    // rather than the constructor's configurationName.
                    ManagementOperationsSettingsMigrator migrator =
                        new ManagementOperationsSettingsMigrator(
                            settings,
                            sourceWebUISettings.SourceConfigName
                        );

                    migrator.Migrate(sourceWebInterfaceSection);
                    target.ManagementOperationsSettings = settings;
                }
            }

            using (new SectionMark("ManagementExecutionLogSettings"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");

                // Runs whenever the section exists.
                if (sourceWebInterfaceSection != null)
                {
                    IAdmWebUIManagementExecutionLogSettings settings = target.ManagementExecutionLogSettings;
                    // Like the operations migrator, this one takes the settings object first and
                    // the legacy source name second.
                    ManagementExecutionLogSettingsMigrator migrator =
                        new ManagementExecutionLogSettingsMigrator(
                            settings,
                            sourceWebUISettings.SourceConfigName);

                    migrator.Migrate(sourceWebInterfaceSection);
                    target.ManagementExecutionLogSettings = settings;
                }
            }


            // web.ui/searchComponent
            using (new SectionMark("SearchSettings"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");

                // The search group is skipped when SearchComponent is null, and only that element
                // is passed on.
                if (sourceWebInterfaceSection != null && sourceWebInterfaceSection.SearchComponent != null)
                {
                    IAdmWebUISearchSettings settings = target.SearchSettings;
                    SearchSettingsMigrator migrator =
                        new SearchSettingsMigrator(settings);

                    migrator.Migrate(sourceWebInterfaceSection.SearchComponent);
                    target.SearchSettings = settings;
                }
            }

            // web.ui/homeComponent
            using (new SectionMark("ActionsSettings"))
            {
                // Unlike other groups, this one can write two values to target: HomePageEnabled,
                // inside a nested SectionMark, and ActionsSettings.
                SourceWebInterfaceSection sourceWebInterfaceSection =
                (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                "daldalio.adaxes/web.ui");

                // The actions group runs whenever the web.ui section exists. HomeComponent only
                // decides the value of homePageDisabled.
                if (sourceWebInterfaceSection != null)
                {
                    // If HomeComponent is missing, homePageDisabled stays false. In that case
                    // target.HomePageEnabled is not written here, and ActionsSettingsMigrator is
                    // still given false.
                    bool homePageDisabled = false;
                    // Worked example: if HomeComponent.Enabled is false, target.HomePageEnabled
                    // becomes false and homePageDisabled becomes true. The actions migrator is
                    // then built with true.
                    if (sourceWebInterfaceSection.HomeComponent != null)
                    {
                        // The nested mark opens inside the ActionsSettings mark and closes before
                        // the actions migrator is built.
                        using (new SectionMark("HomePageEnabled"))
                        {
                            // The actions migrator takes the opposite of target.HomePageEnabled.
                            target.HomePageEnabled = sourceWebInterfaceSection.HomeComponent.Enabled;
                            homePageDisabled = !sourceWebInterfaceSection.HomeComponent.Enabled;
                        }
                    }

                    // ActionsSettings is read only after HomePageEnabled has been written, so that
                    // write is already on target when this group is read.
                    IAdmWebUIActionsSettings settings = target.ActionsSettings;
                    // The second argument carries homePageDisabled into the migrator, which also
                    // receives the whole section below.
                    ActionsSettingsMigrator migrator =
                        new ActionsSettingsMigrator(settings, homePageDisabled);

                    migrator.Migrate(sourceWebInterfaceSection);
                    target.ActionsSettings = settings;
                }
            }

            // The mark is opened and disposed with nothing written, so target's access control for
            // web servers is left unchanged by this method.
            using (new SectionMark("AccessControlForWebServers"))
            {
                //
                // Access control for web servers configuration can't be migrated
                //
            }

            // Only this group reads a standard ASP.NET section instead of the product's own web.ui
            // section.
            using (new SectionMark("AccessControlForUsers"))
            {
                // GetSection is called on the same WebUIConfiguration object; a null result skips
                // the group, and a section of another type makes the direct cast throw.
                AuthorizationSection authorizationSection = (AuthorizationSection)
                   sourceWebUISettings.WebUIConfiguration.GetSection(
                       "system.web/authorization");

                if (authorizationSection != null)
                {
                    // The migrator receives the rule collection of the authorization section, not
                    // the section object itself.
                    AuthorizationRuleCollection rules =
                        authorizationSection.Rules;

                    IAdmWebUIAccessControlSettings settings = target.AccessControlForUsers;
                    AccessControlForUsersMigrator migrator =
                        new AccessControlForUsersMigrator(settings);

                    migrator.Migrate(rules);
                    // The access control group is read from and written to the
                    // AccessControlForUsers property, like the other group objects.
                    target.AccessControlForUsers = settings;
                }
            }

            // Charts configuration
            using (new SectionMark("HomePageChartsSettings"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");

                // Charts are migrated whenever the section exists, before the home page content
                // group.
                if (sourceWebInterfaceSection != null)
                {
                    IAdmWebUIHomePageChartsSettings settings = target.HomePageChartsSettings;
                    HomePageChartsSettingsMigrator migrator =
                        new HomePageChartsSettingsMigrator(settings);

                    migrator.Migrate(sourceWebInterfaceSection);

                    target.HomePageChartsSettings = settings;
                }
            }

            // homeComponent/reports
            using (new SectionMark("HomePageContentSettings"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");

                // Both the content settings and the cards settings below depend on HomeComponent,
                // so both are migrated or both are left as they were.
                if (sourceWebInterfaceSection != null
                    && sourceWebInterfaceSection.HomeComponent != null)
                {
                    IAdmWebUIHomePageContentSettings settings = target.HomePageContentSettings;
                    HomePageContentSettingsMigrator migrator =
                        new HomePageContentSettingsMigrator(settings);

                    // Content and cards each get their own migrator, but both read the same
                    // HomeComponent element.
                    migrator.Migrate(sourceWebInterfaceSection.HomeComponent);
                    target.HomePageContentSettings = settings;

                    // The cards group is read only after the content group has been written back,
                    // so each property is read and assigned in turn.
                    IAdmWebUIHomePageCardsSettings cardSettings = target.HomePageCardsSettings;
                    // The cards migrator also takes the legacy SourceConfigName, while the content
                    // migrator takes only its settings.
                    HomePageCardsSettingsMigrator cardMigrator =
                        new HomePageCardsSettingsMigrator(cardSettings, sourceWebUISettings.SourceConfigName);

                    cardMigrator.Migrate(sourceWebInterfaceSection.HomeComponent);
                    target.HomePageCardsSettings = cardSettings;
                }
            }

            using (new SectionMark("WebUIConfigurationSettings"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");

                // Runs whenever the section exists.
                if (sourceWebInterfaceSection != null)
                {
                    // This migrator is handed target itself rather than a group taken from it. It
                    // therefore writes to target directly, and no assignment follows.
                    WebUIConfigurationMigrator migrator =
                        new WebUIConfigurationMigrator(target, sourceWebUISettings.SourceConfigName);

                    migrator.Migrate(sourceWebInterfaceSection);
                }
            }

            // web.ui/reportsComponent
            using (new SectionMark("ReportsSettings"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");

                // Reports are migrated only when ReportsComponent is present; otherwise
                // ReportsEnabled and ReportsSettings keep their current values on target.
                if (sourceWebInterfaceSection != null
                    && sourceWebInterfaceSection.ReportsComponent != null)
                {
                    // The Enabled flag is copied before the reports group is migrated. For
                    // example, Enabled = true leaves target.ReportsEnabled true even if the
                    // reports list moves over empty.
                    target.ReportsEnabled = sourceWebInterfaceSection.ReportsComponent.Enabled;

                    IAdmWebUIReportsSettings settings = target.ReportsSettings;
                    ReportsSettingsMigrator migrator =
                        new ReportsSettingsMigrator(settings);

                    migrator.Migrate(sourceWebInterfaceSection.ReportsComponent);
                    target.ReportsSettings = settings;
                }
            }

            using (new SectionMark("AdvancedParameters"))
            {
                SourceWebInterfaceSection sourceWebInterfaceSection =
                    (SourceWebInterfaceSection)sourceWebUISettings.WebUIConfiguration.GetSection(
                        "daldalio.adaxes/web.ui");

                // Advanced parameters form the last group and run whenever the section exists.
                if (sourceWebInterfaceSection != null)
                {
                    IAdmWebUIAdvancedParameters settings =
                        this.target.AdvancedParameters;
                    AdvancedParametersMigrator migrator =
                        new AdvancedParametersMigrator(settings);

                    migrator.Migrate(sourceWebInterfaceSection);
                    this.target.AdvancedParameters = settings;
                }
            }


            // Runs after every group has been assigned back, so normalization works on the fully
            // migrated target. It is the only place that uses webUIConfigContainer, and it is not
            // called from SetDefaultsCore.
            Utils.WebUITypeSettingsHelper.NormalizeConfiguration(target, configurationName, webUIConfigContainer);
        }

        /// <summary>
        /// Resets every group on target to its migrator's defaults, without a source and without
        /// the null checks of MigrateCore. Each group is still read, changed and assigned back in
        /// the same order as in MigrateCore. There is no separate step for
        /// AccessControlForWebServers, and HomePageEnabled is not written here.
        /// </summary>
        protected override void SetDefaultsCore()
        {
            // As in MigrateCore, the migrator works on settings.ObjectTypes, so the assignment
            // below is what stores the reset collection on target.
            using (new SectionMark("ManagementFormsViewsSettings"))
            {
                IAdmWebUIManagementFormsViewsSettings settings = target.ManagementFormsViewsSettings;

                ObjectTypeConfigurationsCollectionMigrator objTypesMigrator =
                    new Daldalio.Adaxes.Web.Migration.Migrators.FormsAndViews.ObjectTypeConfigurationsCollectionMigrator(settings.ObjectTypes);

                objTypesMigrator.SetDefaults();

                target.ManagementFormsViewsSettings = settings;
            }


            // From here on, each group is built exactly as in MigrateCore but receives SetDefaults
            // instead of Migrate.
            using (new SectionMark("SignInBruteForceProtectionSettings"))
            {

                IAdmWebUISignInBruteForceProtectionSettings settings = target.SignInBruteForceProtectionSettings;

                SignInBruteForceProtectionSettingsMigrator migrator =
                    new SignInBruteForceProtectionSettingsMigrator(settings);

                migrator.SetDefaults();
                target.SignInBruteForceProtectionSettings = settings;
            }

            using (new SectionMark("SignInUsernameSettings"))
            {
                IAdmWebUISignInUsernameSettings settings = target.SignInUsernameSettings;

                SignInUsernameSettingsMigrator migrator =
                    new SignInUsernameSettingsMigrator(settings);

                migrator.SetDefaults();
                target.SignInUsernameSettings = settings;
            }

            using (new SectionMark("SignInPageCustomizationSettings"))
            {
                IAdmWebUISignInPageCustomizationSettings settings = target.SignInPageCustomizationSettings;

                SignInPageCustomizationSettingsMigrator migrator =
                    new SignInPageCustomizationSettingsMigrator(settings);

                migrator.SetDefaults();
                target.SignInPageCustomizationSettings = settings;
            }


            // The logo and favicon migrators are built from settings alone, the same way as during
            // migration.
            using (new SectionMark("DesignLogoSettings"))
            {
                IAdmWebUIDesignLogoSettings settings = target.DesignLogoSettings;

                DesignLogoSettingsMigrator migrator =
                    new DesignLogoSettingsMigrator(settings);

                migrator.SetDefaults();
                target.DesignLogoSettings = settings;
            }

            using (new SectionMark("DesignFaviconSettings"))
            {
                IAdmWebUIDesignFaviconSettings settings = target.DesignFaviconSettings;

                DesignFaviconSettingsMigrator migrator =
                    new DesignFaviconSettingsMigrator(settings);

                migrator.SetDefaults();
                target.DesignFaviconSettings = settings;
            }

            using (new SectionMark("DesignColorsSettings"))
            {
                IAdmWebUIDesignColorsSettings settings = target.DesignColorsSettings;

                DesignColorsSettingsMigrator migrator =
                    new DesignColorsSettingsMigrator(settings);

                migrator.SetDefaults();
                target.DesignColorsSettings = settings;
            }


            using (new SectionMark("HelpSupportLinkSettings"))
            {
                IAdmWebUIHelpSupportLinkSettings settings = target.HelpSupportLinkSettings;

                HelpSupportLinkSettingsMigrator migrator =
                    new HelpSupportLinkSettingsMigrator(settings);

                migrator.SetDefaults();
                target.HelpSupportLinkSettings = settings;
            }

            // Passes the same configurationName as during migration, so component defaults can
            // depend on the configuration being built.
            using (new SectionMark("ComponentsSettings"))
            {
                IAdmWebUIComponentsSettings settings = target.ComponentsSettings;
                ComponentsSettingsMigrator migrator =
                    new ComponentsSettingsMigrator(configurationName, settings);

                migrator.SetDefaults();
                target.ComponentsSettings = settings;
            }

            // Like the components group, this uses this.configurationName, with the name given
            // first.
            using (new SectionMark("BrowsingAccountPasswordStatusSettings"))
            {
                IAdmWebUIBrowsingAccountPasswordStatusSettings settings = target.BrowsingAccountPasswordStatusSettings;
                BrowsingAccountPasswordStatusSettingsMigrator migrator =
                    new BrowsingAccountPasswordStatusSettingsMigrator(configurationName, settings);

                migrator.SetDefaults();
                target.BrowsingAccountPasswordStatusSettings = settings;
            }

            using (new SectionMark("BrowsingUserImagesSettings"))
            {
                IAdmWebUIBrowsingUserImagesSettings settings = target.BrowsingUserImagesSettings;
                BrowsingUserImagesSettingsMigrator migrator =
                    new BrowsingUserImagesSettingsMigrator(settings);

                migrator.SetDefaults();
                target.BrowsingUserImagesSettings = settings;
            }

            using (new SectionMark("PageFooterSettings"))
            {
                            IAdmWebUIPageFooterSettings settings = target.PageFooterSettings;

                    PageFooterSettingsMigrator migrator =
                            new PageFooterSettingsMigrator(settings);

                            migrator.SetDefaults();
                target.PageFooterSettings = settings;
            }

            using (new SectionMark("BrowsingColumnsSettings"))
            {
                IAdmWebUIBrowsingColumnsSettings settings = target.BrowsingColumnsSettings;
                BrowsingColumnsSettingsMigrator migrator =
                    new BrowsingColumnsSettingsMigrator(settings);

                migrator.SetDefaults();
                target.BrowsingColumnsSettings = settings;
            }

            using (new SectionMark("BrowsingNavigationSettings"))
            {
                IAdmWebUIBrowsingNavigationSettings settings = target.BrowsingNavigationSettings;
                BrowsingNavigationSettingsMigrator migrator =
                    new BrowsingNavigationSettingsMigrator(settings);

                migrator.SetDefaults();
                target.BrowsingNavigationSettings = settings;
            }

            using (new SectionMark("BrowsingFilterOptionsSettings"))
            {
                IAdmWebUIBrowsingFilterOptionsSettings settings = target.BrowsingFilterOptionsSettings;
                BrowsingFilterOptionsSettingsMigrator migrator =
                    new BrowsingFilterOptionsSettingsMigrator(settings);

                migrator.SetDefaults();
                target.BrowsingFilterOptionsSettings = settings;
            }

            // string.Empty takes the place that sourceWebUISettings.SourceConfigName fills during
            // migration, since no source is available here.
            using (new SectionMark("ManagementOperationsSettings"))
            {
                IAdmWebUIManagementOperationsSettings settings = target.ManagementOperationsSettings;
                ManagementOperationsSettingsMigrator migrator =
                    new ManagementOperationsSettingsMigrator(settings, string.Empty);

                migrator.SetDefaults();
                target.ManagementOperationsSettings = settings;
            }

            // The mark name here differs from the one MigrateCore uses for the same group.
            using (new SectionMark("ManagementExecutionLogSettingsSettings"))
            {
                IAdmWebUIManagementExecutionLogSettings settings = target.ManagementExecutionLogSettings;
                ManagementExecutionLogSettingsMigrator migrator =
                    new ManagementExecutionLogSettingsMigrator(settings, string.Empty);

                migrator.SetDefaults();
                target.ManagementExecutionLogSettings = settings;
            }

            // The mark name here also differs from the MigrateCore mark for search settings.
            using (new SectionMark("SearchSettingsSettings"))
            {
                IAdmWebUISearchSettings settings = target.SearchSettings;
                SearchSettingsMigrator migrator =
                    new SearchSettingsMigrator(settings);

                migrator.SetDefaults();
                target.SearchSettings = settings;
            }

            // The actions migrator is built with true for the home page disabled argument, while
            // target.HomePageEnabled itself is not changed.
            using (new SectionMark("ActionsSettings"))
            {
                IAdmWebUIActionsSettings settings = target.ActionsSettings;
                ActionsSettingsMigrator migrator =
                    new ActionsSettingsMigrator(settings, true);

                migrator.SetDefaults();
                target.ActionsSettings = settings;
            }
            // Defaults for user access control are written through the same migrator type that
            // converts authorization rules during migration.
            using (new SectionMark("AccessControlForUsers"))
            {
                IAdmWebUIAccessControlSettings settings = target.AccessControlForUsers;
                AccessControlForUsersMigrator migrator =
                    new AccessControlForUsersMigrator(settings);

                migrator.SetDefaults();
                target.AccessControlForUsers = settings;
            }

            using (new SectionMark("HomePageChartsSettings"))
            {
                IAdmWebUIHomePageChartsSettings settings = target.HomePageChartsSettings;
                HomePageChartsSettingsMigrator migrator =
                    new HomePageChartsSettingsMigrator(settings);

                migrator.SetDefaults();
                target.HomePageChartsSettings = settings;
            }

            // Content and cards are reset together in one mark, as in MigrateCore. Here they are
            // not gated by HomeComponent, so both always reset.
            using (new SectionMark("HomePageContentSettings"))
            {

                IAdmWebUIHomePageContentSettings contentSettings = target.HomePageContentSettings;
                HomePageContentSettingsMigrator contentMigrator =
                    new HomePageContentSettingsMigrator(contentSettings);

                contentMigrator.SetDefaults();
                target.HomePageContentSettings = contentSettings;

                IAdmWebUIHomePageCardsSettings cardSettings = target.HomePageCardsSettings;
                // The cards migrator gets string.Empty in the slot that takes the legacy source
                // name during migration.
                HomePageCardsSettingsMigrator cardMigrator =
                    new HomePageCardsSettingsMigrator(cardSettings, string.Empty);

                cardMigrator.SetDefaults();
                target.HomePageCardsSettings = cardSettings;
            }

            // As in MigrateCore, the migrator is given target itself and changes it directly, so
            // no assignment follows SetDefaults.
            using (new SectionMark("WebUIConfigurationSettings"))
            {
                WebUIConfigurationMigrator migrator =
                    new WebUIConfigurationMigrator(target, string.Empty);

                migrator.SetDefaults();
            }

            // Reports are switched off explicitly before the reports group is reset to its
            // defaults.
            using (new SectionMark("ReportsSettings"))
            {
                target.ReportsEnabled = false;
                IAdmWebUIReportsSettings settings = target.ReportsSettings;
                ReportsSettingsMigrator migrator =
                    new ReportsSettingsMigrator(settings);

                migrator.SetDefaults();
                target.ReportsSettings = settings;
            }

            // The last group reset; unlike MigrateCore, no normalization step follows.
            using (new SectionMark("AdvancedParameters"))
            {
                IAdmWebUIAdvancedParameters settings =
                    this.target.AdvancedParameters;
                AdvancedParametersMigrator migrator =
                    new AdvancedParametersMigrator(settings);

                migrator.SetDefaults();
                this.target.AdvancedParameters = settings;
            }
        }

    }
}
