using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

namespace Daldalio.Adaxes.Management.WebInterface.HomePage
{
    #region HomePagePaneSettings

    /// <summary>
    /// Base class for home page pane settings.
    /// </summary>
    public class HomePagePaneSettings : ConfigurationSettingsContainer
    {
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether pane is enabled.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("enabled")]
        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        /// <summary>
        /// Creates dto object.
        /// </summary>
        public HomePageCardDto ToDto()
        {
            // Only the enabled flag is mapped. Derived panes have their own conversion, for
            // example ChangePasswordPaneSettings.ToDto.
            var dto = new HomePageCardDto
            {
                Enabled = this.Enabled,
            };

            return dto;
        }

        /// <summary>
        /// Initializes properties from dto object.
        /// </summary>
        public void FromDto(HomePageCardDto dto)
        {
            this.Enabled = dto.Enabled;
        }

        #endregion // Properties

        #region Fields

        private bool enabled;

        #endregion // Fields
    }

    #endregion // HomePagePaneSettings
}
