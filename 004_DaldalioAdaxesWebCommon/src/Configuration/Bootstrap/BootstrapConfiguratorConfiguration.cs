/*
 * Supplies the bootstrap view of a configurator configuration with a fixed set of directory
 * browsing settings. The constructor builds one BrowseDirectorySettings instance from hard-coded
 * DTOs and keeps it for the object's lifetime. Nothing from the passed configuration affects these
 * values; the configuration goes only to the base constructor.
 */
using System;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Web.Common.Configuration.Bootstrap
{
    public class BootstrapConfiguratorConfiguration : BootstrapWebInterfaceConfigurationBase
    {
        private readonly BrowseDirectorySettings browseDirectorySettings;

        public BootstrapConfiguratorConfiguration(ConfiguratorConfiguration configuration)
            : base(configuration)
        {
            // Browsing is allowed only in object selection, not in the main menu or search. Paths
            // show in mouseover popups and object selection but not in object views, user images
            // appear in lists, and disabled and expired account states are flagged. The browsing
            // filter lists no object types and its common criteria is disabled.
            this.browseDirectorySettings = new BrowseDirectorySettings(
                new AccountPasswordStatusSettingsDto
                {
                    Enabled = true,
                    Statuses = AccountPasswordStatuses.Disabled | AccountPasswordStatuses.Expired,
                },
                new UserImagesSettingsDto
                {
                    DisplayInLists = true,
                    CustomPropertyEnabled = false,
                    CustomProperty = null,
                },
                new NavigationSettingsDto
                {
                    TopLevelNode = null,
                    BrowsingEnabled = true,
                    BrowsingInMainMenu = false,
                    BrowsingInMainMenuDirectoryNode = false,
                    BrowsingInMainMenuBusinessUnitsNode = false,
                    BrowsingInSearch = false,
                    BrowsingInObjectSelection = true,
                    PathsEnabled = true,
                    PathsInObjectViews = false,
                    PathsInMouseoverPopups = true,
                    PathInObjectSelection = true,
                },
                new BrowsingFilterSettingsDto
                {
                    ObjectTypes = Array.Empty<BrowsingObjectTypeSettingsDto>(),
                    CommonCriteria = new CriteriaItemSettingsDto { Enabled = false }
                });
        }

        /// <summary>
        /// Returns a new instance on each read that hides the execution log and never expands it.
        /// </summary>
        public override ExecutionLogSettingsDto ExecutionLogSettings => new ExecutionLogSettingsDto { DisplayMode = ExecutionLogDisplayMode.None, ExpandMode = ExecutionLogExpandMode.Never };

        public BrowseDirectorySettings BrowseDirectorySettings => this.browseDirectorySettings;
    }
}
