/*
 * Holds a single immutable flag saying whether auto-logon is enabled.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    [Serializable]
    public class WebUIConfiguratorSettings
    {
        private bool isAutologonEnabled;

        public WebUIConfiguratorSettings(bool isAutologonEnabled)
        {
            this.isAutologonEnabled = isAutologonEnabled;
        }

        public bool IsAutologonEnabled
        {
            get { return isAutologonEnabled; }
        }
    }
}
