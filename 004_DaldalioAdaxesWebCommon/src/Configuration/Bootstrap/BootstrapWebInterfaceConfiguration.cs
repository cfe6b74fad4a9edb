/*
 * Builds a read-only snapshot of a web interface configuration. The base class copies the shared
 * sign-in, branding and redirection settings; this constructor then copies the remaining fields or
 * condenses them into flags and helper objects. Browsing and report sections are regrouped into
 * BrowseDirectorySettings and BootstrapReportSettings, while actions and access control are
 * reduced to single booleans by two static helpers. State is set once in the constructor and only
 * read through getters afterwards, except SignOutIdlePeriod, which the base class lets this
 * constructor assign.
 */
using System.Linq;

using Daldalio.Adaxes.Utils;
using System;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Web.Common.Configuration.Bootstrap
{
    public class BootstrapWebInterfaceConfiguration : BootstrapWebInterfaceConfigurationBase
    {
        public BootstrapWebInterfaceConfiguration(WebInterfaceConfiguration configuration)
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

            components = configuration.Components;

            // Four separate browsing-related sections are merged into one object. Its constructor
            // throws ArgumentNullException if any of them is null, so a configuration missing one
            // of these sections fails here.
            browseDirectorySettings = new BrowseDirectorySettings(
                configuration.AccountAndPasswordStatuses,
                configuration.UserImages,
                configuration.Navigation,
                configuration.BrowsingFilter);
            quickSelectAndFilter = configuration.QuickSelectAndFilter;

            executionLogSettings = configuration.ExecutionLog;
            pageFooter = configuration.PageFooter;

            homePageHeader = configuration.HomePageHeader;
            // The actions are reduced to one flag, so the action list itself is not kept in this
            // snapshot.
            hasEnabledActions = DetermineHasEnabledActions(configuration.Actions);

            // Every Reports sub-section is passed on. configuration.Reports itself is dereferenced
            // without a check, so a null Reports throws NullReferenceException here.
            reports = new BootstrapReportSettings(
                configuration.Reports.Overviews,
                configuration.Reports.Reports,
                configuration.Reports.ScheduledReports,
                configuration.Reports.RecentReports,
                configuration.Reports.SelfScheduling,
                configuration.Reports.PinnedReports);

            // Reads AdvancedParameters through the WebInterfaceConfigurationBase type. This is the
            // same view the base constructor uses for RequestSigningEnabled and
            // AllowedForRedirectionHosts.
            useMyPropertiesPageAsDefault = ((WebInterfaceConfigurationBase)configuration).AdvancedParameters.UseMyPropertiesPageAsDefault;

            restrictAccessForAllUsers = DetermineRestrictAccessForAllUsers(configuration.AccessControlForUsers);

            theme = configuration.Theme;

            // A period is copied only when idle sign-out is on and a value exists. Disabled
            // sign-out or a missing period leaves SignOutIdlePeriod at the int default of 0; for
            // example, Enabled true with IdlePeriod null gives 0.
            if (configuration.IdleSignOut.Enabled && configuration.IdleSignOut.IdlePeriod.HasValue)
            {
                SignOutIdlePeriod = configuration.IdleSignOut.IdlePeriod.Value;
            }
        }

        public Guid Id { get => id; }

        public int Priority { get => priority; }

        public bool ReportsEnabled { get => reportsEnabled; }
        public bool SearchEnabled { get => searchEnabled; }
        public bool HomePageEnabled { get => homePageEnabled; }

        public ComponentsSettingsDto Components { get => components; }

        public BrowseDirectorySettings BrowseDirectorySettings { get => browseDirectorySettings; }
        public QuickSelectFilterSettingsDto QuickSelectAndFilter { get => quickSelectAndFilter; }

        public override ExecutionLogSettingsDto ExecutionLogSettings { get => executionLogSettings; }
        public PageFooterSettingsDto PageFooter { get => pageFooter; }

        public HomePageHeaderSettingsDto HomePageHeader { get => homePageHeader; }
        public bool HasEnabledActions { get => hasEnabledActions; }

        public BootstrapReportSettings Reports { get => reports; }

        public bool UseMyPropertiesPageAsDefault { get => useMyPropertiesPageAsDefault; }
        public bool RestrictAccessForAllUsers { get => restrictAccessForAllUsers; }

        public ThemeSettingsDto Theme { get => theme; }

        /// <summary>
        /// Returns true as soon as an enabled action is found, checking top-level actions first,
        /// then each group's actions, and only then the two approval switches. Null Actions or
        /// Groups lists are skipped, but ApprovalsSettings is read without a check. Example: with
        /// no top-level actions and a group with one enabled action, the result is true without
        /// looking at approvals. With nothing enabled anywhere but MyRequestsEnabled true, the
        /// result is also true.
        /// </summary>
        private static bool DetermineHasEnabledActions(ActionsSettingsDto settings)
        {
            if (settings.Actions != null && settings.Actions.Any(x => x.Enabled))
            {
                return true;
            }

            if (settings.Groups != null)
            {
                foreach (var group in settings.Groups)
                {
                    if (group.Actions != null && group.Actions.Any(x => x.Enabled))
                    {
                        return true;
                    }
                }
            }

            return settings.ApprovalsSettings.MyApprovalsEnabled ||
                settings.ApprovalsSettings.MyRequestsEnabled;
        }

        /// <summary>
        /// Gives true only for a Deny access type whose allowed specific items satisfy
        /// IsNullOrEmpty. A Deny type with even one allowed item, or any other type, gives false.
        /// </summary>
        private static bool DetermineRestrictAccessForAllUsers(AccessControlSettingsDto accessControlSettings)
        {
            if (accessControlSettings.Type == AccessControlType.Deny
                && accessControlSettings.AllowedSpecificItems.IsNullOrEmpty())
            {
                return true;
            }

            return false;
        }

        private readonly Guid id;
        private readonly int priority;

        private readonly bool reportsEnabled;
        private readonly bool searchEnabled;
        private readonly bool homePageEnabled;

        private readonly ComponentsSettingsDto components;

        private readonly BrowseDirectorySettings browseDirectorySettings;
        private readonly QuickSelectFilterSettingsDto quickSelectAndFilter;

        private readonly ExecutionLogSettingsDto executionLogSettings;
        private readonly PageFooterSettingsDto pageFooter;

        private readonly HomePageHeaderSettingsDto homePageHeader;
        private readonly bool hasEnabledActions;

        private readonly BootstrapReportSettings reports;

        private readonly bool useMyPropertiesPageAsDefault;
        private readonly bool restrictAccessForAllUsers;

        private readonly ThemeSettingsDto theme;
    }
}
