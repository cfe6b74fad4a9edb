/*
 * Holds one flag, whether the home page header displays user information; it is set at
 * construction and exposed only through a getter.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    [Serializable]
    public class HomePageHeaderSettings
    {
        private bool displayUserInfoEnabled;

        public HomePageHeaderSettings(bool displayUserInfoEnabled)
        {
            this.displayUserInfoEnabled = displayUserInfoEnabled;
        }

        public bool DisplayUserInfoEnabled
        {
            get { return displayUserInfoEnabled; }
        }
    }
}
