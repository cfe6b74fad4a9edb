/*
 * Base pane settings carrying only an enabled flag, which derived pane settings pass through their
 * constructors.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage
{
    [Serializable]
    public class HomePagePaneSettings
    {
        private readonly bool enabled;

        public HomePagePaneSettings(bool enabled)
        {
            this.enabled = enabled;
        }

        public bool Enabled => enabled;
    }
}
