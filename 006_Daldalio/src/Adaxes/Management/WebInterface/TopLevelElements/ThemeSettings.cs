using System;
using System.Xml.Serialization;

using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    /// <summary>
    /// Represents a container for Adaxes Web Application user interface appearance settings.
    /// </summary>
    [XmlRoot("themeSettings", Namespace = AdaxesXml.NamespaceUri)]
    public class ThemeSettings : ConfigurationSettingsContainer
    {
        /// <summary>
        /// This field is serialized as the 'enabled' attribute through AllowDarkMode.
        /// </summary>
        private bool enabled;

        public ThemeSettings(bool enabled)
        {
            this.enabled = enabled;
        }

        /// <summary>
        /// XmlSerializer requires this parameterless constructor. Dark mode then starts disabled,
        /// the bool default.
        /// </summary>
        public ThemeSettings()
        { }

        /// <summary>
        /// Indicates whether dark color scheme mode will be available for users.
        /// </summary>
        [XmlAttribute("enabled")]
        public bool AllowDarkMode
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// Creates a DTO (Data Transfer Object) representation of the theme settings.
        /// </summary>
        public ThemeSettingsDto ToDto()
        {
            return new ThemeSettingsDto
            {
                AllowDarkMode = AllowDarkMode
            };
        }

        /// <summary>
        /// Populates this instance from a <see cref="ThemeSettingsDto"/>.
        /// </summary>
        public void FromDto(ThemeSettingsDto dto)
        {
            AllowDarkMode = dto.AllowDarkMode;
        }
    }
}
