/*
 * Builds, once per process, the container path for web interface configuration as a child of the
 * replicated partition's settings path, named by the configured relative name.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;

namespace Daldalio.Adaxes.Management.WebUI
{
    internal class WebUIConfigurationSettings
    {
        /// <summary>
        /// Built during type initialization, so the backend and the section are read only once. If
        /// the section is missing, the constructor throws, and Instance fails with
        /// TypeInitializationException.
        /// </summary>
        private static readonly WebUIConfigurationSettings instance =
            new WebUIConfigurationSettings(WebUIConfigurationSection.Instance);

        private readonly AdsPath webUIConfigurationContainerPath;

        public WebUIConfigurationSettings(WebUIConfigurationSection configurationSection)
        {
            this.webUIConfigurationContainerPath = BackendInfo.Current.ReplicatedPartition.WebUISettingsPath
                .CreateChildPath(configurationSection.WebUIConfigurationContainerRdn);
        }

        public static WebUIConfigurationSettings Instance
        {
            get { return instance; }
        }

        public AdsPath WebUIConfigurationContainerPath
        {
            get { return this.webUIConfigurationContainerPath; }
        }
    }
}
