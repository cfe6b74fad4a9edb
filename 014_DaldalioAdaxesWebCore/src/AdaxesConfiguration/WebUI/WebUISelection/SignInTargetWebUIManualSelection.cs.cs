namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.WebUISelection
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Represents a snapshot of the manual Web UI selection parameters
    /// </summary>
    public class SignInTargetWebUIManualSelection
    {
        private readonly ADM_WEBUI_AVAILABLEWEBUI_ENUM availabilityOption;
        private ReadOnlyCollection<string> allowedOnly;
        private ReadOnlyCollection<string> deniedOnly;
        private readonly bool defaultWebUITypeEnabled;
        private readonly string defaultWebUIType;
        private readonly bool rememberSelectedWebUITypeEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="SignInTargetWebUIManualSelection"/> class.
        /// </summary>
        /// <param name="availabilityOption">The setting that controls whether the list of available Web UI configuration to display is limited to certain configurations or not, 
        /// and if it does, whether it is limited to only configurations in the <paramref name="allowedOnly" /> parameter or in every configuration except ones in the 
        /// <paramref name="deniedOnly" /> parameter.</param>
        /// <param name="allowedOnly">The Web UI configurations that are allowed to be displayed in the list of available configurations. Note that this only matters if the availability option is <br></br>"Only configurations in list".</param>
        /// <param name="deniedOnly">The Web UI configurations that are not allowed to be displayed in the list of available configurations. Note that this only matters if the availability option is <br></br>"All configurations, except those in the list".</param>
        /// <param name="defaultWebUITypeEnabled">The setting that controls whether the Web UI selector should preselect among the available configurations as a configuration specified in defaultWebUIType.</param>
        /// <param name="defaultWebUIType">The name of the Web UI configuration to preselect if defaultWebUITypeEnabled is enabled.</param>
        /// <param name="rememberSelectedWebUITypeEnabled">The setting that controls whether the Web UI selector should remember the last Web UI configuration (of the specific domain controller) the user selected on this form, and preselect the available configurations as that last used configuration.</param>
        public SignInTargetWebUIManualSelection(ADM_WEBUI_AVAILABLEWEBUI_ENUM availabilityOption, string[] allowedOnly, string[] deniedOnly, bool defaultWebUITypeEnabled, string defaultWebUIType, bool rememberSelectedWebUITypeEnabled)
        {
            this.availabilityOption = availabilityOption;
            #pragma warning disable CA1826
            // A null array becomes an empty collection, so AllowedOnly and DeniedOnly are never
            // null. Both collections wrap the caller's array instead of copying it.
            this.allowedOnly = new ReadOnlyCollection<string>(allowedOnly ?? System.Array.Empty<string>());
            #pragma warning restore CA1826
            #pragma warning disable CA1826
            this.deniedOnly = new ReadOnlyCollection<string>(deniedOnly ?? System.Array.Empty<string>());
            #pragma warning restore CA1826
            // The default type is stored whether or not it is enabled. Nothing here checks that it
            // appears in AllowedOnly or is missing from DeniedOnly.
            this.defaultWebUITypeEnabled = defaultWebUITypeEnabled;
            this.defaultWebUIType = defaultWebUIType;
            this.rememberSelectedWebUITypeEnabled = rememberSelectedWebUITypeEnabled;
        }

        /// <summary>
        /// Gets the setting that controls whether the list of available Web UI configuration to display is limited to certain configurations or not, 
        /// and if it does, whether it is limited to only configurations in the <see cref="AllowedOnly" /> or in every configuration except ones in the 
        /// <see cref="DeniedOnly" />.
        /// </summary>
        public ADM_WEBUI_AVAILABLEWEBUI_ENUM AvailabilityOption
        {
            get
            {
                return this.availabilityOption;
            }
        }

        /// <summary>
        /// Gets the Web UI configurations that are allowed to be displayed in the list of available configurations. 
        /// Note that this only matters if the availability option is "Only configurations in list".
        /// </summary>
        public ReadOnlyCollection<string> AllowedOnly
        {
            get
            {
                return this.allowedOnly;
            }
        }

        /// <summary>
        /// Gets the Web UI configurations that are not allowed to be displayed in the list of available configurations.
        /// Note that this only matters if the availability option is "All configurations, except those in the list".
        /// </summary>
        public ReadOnlyCollection<string> DeniedOnly
        {
            get
            {
                return this.deniedOnly;
            }
        }

        /// <summary>
        /// Gets the setting that controls whether the Web UI selector should preselect among the available configurations as a configuration
        /// specified in <see cref="DefaultWebUIType" />.
        /// </summary>
        public bool DefaultWebUITypeEnabled
        {
            get
            {
                return this.defaultWebUITypeEnabled;
            }
        }

        /// <summary>
        /// Gets the name of the Web UI configuration to preselect if <see cref="DefaultWebUITypeEnabled" /> is enabled.
        /// </summary>
        public string DefaultWebUIType
        {
            get
            {
                return this.defaultWebUIType;
            }
        }

        /// <summary>
        /// Gets the setting that controls whether the Web UI selector should remember the last Web UI configuration (of the specific domain controller)
        /// the user selected on this form, and preselect the available configurations as that last used configuration.
        /// </summary>
        public bool RememberSelectedWebUITypeEnabled
        {
            get
            {
                return this.rememberSelectedWebUITypeEnabled;
            }
        }
    }
}
