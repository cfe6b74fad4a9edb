using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;

namespace Daldalio.Adaxes.Web.Core.Configuration.Dto
{
    /// <summary>
    /// Information about WebUI configuration.
    /// </summary>
    public class WebuiConfigDto
    {
        /// <summary>
        /// Gets a string representation of UUID/GUID.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets an internal name which is used in code and API calls.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets a configured display name. <c>null</c> if the default one is used.
        /// </summary>
        public string? DisplayName { get; set; }

        /// <summary>
        /// Gets the display name provided by the app for this configuration.
        /// </summary>
        public string DefaultDisplayName { get; set; }

        /// <summary>
        /// Gets priority which is used for sorting.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// Gets a value indicating whether the configuration is enabled.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets a type of configuration.
        /// </summary>
        public WebInterfaceConfigurationType Type { get; set; }
    }
}
