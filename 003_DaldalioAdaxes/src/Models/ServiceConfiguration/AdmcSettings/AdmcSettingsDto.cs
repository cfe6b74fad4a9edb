using System;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.AdmcSettings
{
    /// <summary>
    /// Global Active Directory Management Console settings for Adaxes.
    /// </summary>
    public class AdmcSettingsDto
    {
        /// <summary>
        /// Customizations are done with rules to convert XML scripts to JSON format 
        /// </summary>
        public FormsAndViewsSettingsDto? FormsAndViews { get; set; }

        /// <summary>
        /// This handy customization helps simplify the use of complex operations.
        /// </summary>
        public OperationsSettingsDto? Operations { get; set; }
    }
}
