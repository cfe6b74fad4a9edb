using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// Contains design theme setting of webconsole
    /// </summary>
    [Serializable]
    public class DesignThemeSettings
    {
        /// <summary>
        /// Gets a value indicating whether allow display dark mode setting in web conole
        /// </summary>
        private bool allowDarkMode;

        /// <summary>
        /// Holds only the dark mode switch. The field is not readonly, but nothing in this class
        /// changes it after construction.
        /// </summary>
        public DesignThemeSettings(bool allowDarkMode)
        {
            this.allowDarkMode = allowDarkMode;
        }

        /// <summary>
        /// Gets a value indicating whether allow display dark mode setting in web conole.
        /// </summary>
        public bool AllowDarkMode => allowDarkMode;
    }
}
