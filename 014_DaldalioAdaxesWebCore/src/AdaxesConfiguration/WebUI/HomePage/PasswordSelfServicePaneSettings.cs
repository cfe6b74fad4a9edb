/*
 * Pane settings for password self-service. They add one flag, disableDisenroll, to the enabled
 * flag kept by HomePagePaneSettings.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage
{
    [Serializable]
    public class PasswordSelfServicePaneSettings : HomePagePaneSettings
    {
        #region Properties

        private readonly bool disableDisenroll;

        #endregion
        #region Constructors

        public PasswordSelfServicePaneSettings(bool enabled, bool disableDisenroll)
            : base(enabled)
        {
            this.disableDisenroll = disableDisenroll;
        }
        #endregion

        public bool DisableDisenroll => disableDisenroll;
    }
}
