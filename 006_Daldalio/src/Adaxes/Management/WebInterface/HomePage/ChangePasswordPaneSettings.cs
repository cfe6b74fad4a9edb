using System.Xml.Serialization;

using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

namespace Daldalio.Adaxes.Management.WebInterface.HomePage
{
    #region ChangePasswordPaneSettings

    /// <summary>
    /// Change password pane settings.
    /// </summary>
    public class ChangePasswordPaneSettings : HomePagePaneSettings
    {
        #region Properties

        #region Public

        /// <summary>
        /// Gets or sets a value indicating whether show notification if time period of password expiration set.
        /// </summary>
        [XmlAttribute("timePeriodOfPasswordExpirationEnabled")]
        public bool TimePeriodOfPasswordExpirationEnabled
        {
            get { return this.timePeriodOfPasswordExpirationEnabled; }
            set { this.timePeriodOfPasswordExpirationEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the time period of password expiration.
        /// </summary>
        [XmlAttribute("timePeriodOfPasswordExpiration")]
        public int TimePeriodOfPasswordExpiration
        {
            get { return this.timePeriodOfPasswordExpiration; }
            set { this.timePeriodOfPasswordExpiration = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether show notification with accenting if time period of password expiration set.
        /// </summary>
        [XmlAttribute("accentTimePeriodOfPasswordExpirationEnabled")]
        public bool AccentTimePeriodOfPasswordExpirationEnabled
        {
            get { return this.accentTimePeriodOfPasswordExpirationEnabled; }
            set { this.accentTimePeriodOfPasswordExpirationEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the accent time period of password expiration.
        /// </summary>
        [XmlAttribute("accentTimePeriodOfPasswordExpiration")]
        public int AccentTimePeriodOfPasswordExpiration
        {
            get { return this.accentTimePeriodOfPasswordExpiration; }
            set { this.accentTimePeriodOfPasswordExpiration = value; }
        }

        /// <summary>
        /// Creates dto object.
        /// </summary>
        public ChangePasswordHomePageCardDto ToDto()
        {
            var dto = new ChangePasswordHomePageCardDto
            {
                Enabled = this.Enabled,
                DisplayIfPasswordExpires = this.TimePeriodOfPasswordExpirationEnabled,
                Highlight = this.AccentTimePeriodOfPasswordExpirationEnabled,
            };
            // A zero value is treated as unset and is not copied, so the DTO keeps its own default
            // for PasswordExpirationDays.
            if (this.TimePeriodOfPasswordExpiration != 0)
            {
                dto.PasswordExpirationDays = this.TimePeriodOfPasswordExpiration;
            }

            // Likewise, a zero highlight period leaves HighlightDays at the DTO's own default.
            if (this.AccentTimePeriodOfPasswordExpiration != 0)
            {
                dto.HighlightDays = this.AccentTimePeriodOfPasswordExpiration;
            }

            return dto;
        }

        /// <summary>
        /// Initializes properties from dto object.
        /// </summary>
        public void FromDto(ChangePasswordHomePageCardDto dto)
        {
            this.Enabled = dto.Enabled;

            // Copies the day counts unconditionally. A DTO value of 0 is stored as 0, which ToDto
            // then treats as unset on the next conversion.
            this.TimePeriodOfPasswordExpiration = dto.PasswordExpirationDays;
            this.AccentTimePeriodOfPasswordExpiration = dto.HighlightDays;
            this.TimePeriodOfPasswordExpirationEnabled = dto.DisplayIfPasswordExpires;
            this.AccentTimePeriodOfPasswordExpirationEnabled = dto.Highlight;
        }

        #endregion // Public

        #endregion // Properties

        #region Fields

        private int timePeriodOfPasswordExpiration;
        private bool timePeriodOfPasswordExpirationEnabled;

        private int accentTimePeriodOfPasswordExpiration;
        private bool accentTimePeriodOfPasswordExpirationEnabled;

        #endregion // Fields
    }

    #endregion // ChangePasswordPaneSettings
}
