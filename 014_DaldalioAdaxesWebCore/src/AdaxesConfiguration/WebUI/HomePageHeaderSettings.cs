using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// Contains home page header settings. 
    /// </summary>
    [Serializable]
    public class HomePageHeaderSettings
    {
        private bool displayUserInfoEnabled;
        /// <summary>
        /// Holds only the user info switch for the home page header.
        /// </summary>
        public HomePageHeaderSettings(bool displayUserInfoEnabled)
        {
            this.displayUserInfoEnabled = displayUserInfoEnabled;
        }

        /// <summary>
        /// Gets a value indicating whether display user info in web console home page.
        /// </summary>
        public bool DisplayUserInfoEnabled => this.displayUserInfoEnabled;
    }
}
