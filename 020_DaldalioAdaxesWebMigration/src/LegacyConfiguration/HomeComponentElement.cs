using System.Configuration;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Home;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    /// <summary>
    /// Legacy configuration element of the Home page component: which of its panes are shown and what
    /// the Active Directory and action panels hold.
    /// </summary>
    public class HomeComponentElement : ComponentElement
    {
        /// <summary>
        /// Gets or sets a value indicating whether the Active Directory pane is shown.
        /// </summary>
        [ConfigurationProperty("activeDirectoryVisible", DefaultValue = true)]
        public bool ActiveDirectoryVisible
        {
            get { return (bool)this["activeDirectoryVisible"]; }
            set { this["activeDirectoryVisible"] = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the business units pane is shown.
        /// </summary>
        [ConfigurationProperty("businessUnitsVisible", DefaultValue = true)]
        public bool BusinessUnitsVisible
        {
            get { return (bool)this["businessUnitsVisible"]; }
            set { this["businessUnitsVisible"] = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the actions pane is shown.
        /// </summary>
        [ConfigurationProperty("actionsVisible", DefaultValue = true)]
        public bool ActionsVisible
        {
            get { return (bool)this["actionsVisible"]; }
            set { this["actionsVisible"] = value; }
        }

        /// <summary>
        /// Gets the content of the Active Directory pane.
        /// </summary>
        [ConfigurationProperty("activeDirectoryPanel")]
        public ActiveDirectoryPanelElement ActiveDirectoryPanel
        {
            get { return (ActiveDirectoryPanelElement)this["activeDirectoryPanel"]; }
        }

        /// <summary>
        /// Gets the actions and action groups of the actions pane.
        /// </summary>
        [ConfigurationProperty("actionPanel")]
        public HomeActionPanelElement ActionPanel
        {
            get { return (HomeActionPanelElement)this["actionPanel"]; }
        }
    }
}
