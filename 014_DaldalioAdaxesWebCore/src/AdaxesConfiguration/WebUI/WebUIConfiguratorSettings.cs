/*
 * Holds one fixed flag for whether autologon is enabled, set by the constructor and only read
 * afterwards.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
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
