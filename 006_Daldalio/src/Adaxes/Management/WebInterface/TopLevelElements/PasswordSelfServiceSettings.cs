/*
 * Stores the forgot-password link switch and the nested component settings for password
 * self-service, with XML serialization and DTO conversion. The switch is written as a qualified
 * integer attribute holding 1 or 0. Settings is created lazily for callers, while SettingsInternal
 * gives the serializer the raw field, so unset settings are not written.
 */
using System.Xml.Schema;
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.TopLevelElements
{
    [XmlRoot("passwordSelfServiceSettings", Namespace = "http://daldalio.com/adaxes")]
    public class PasswordSelfServiceSettings : ConfigurationSettingsContainer
    {
        private bool forgotPasswordLinkEnabled;
        private PasswordSelfServiceComponentSettings settings;

        [XmlIgnore]
        public bool ForgotPasswordLinkEnabled
        {
            get { return forgotPasswordLinkEnabled; }
            set { forgotPasswordLinkEnabled = value; }
        }

        [XmlIgnore]
        public PasswordSelfServiceComponentSettings Settings
        {
            get { return settings ?? (settings = new PasswordSelfServiceComponentSettings()); }
            set { settings = value; }
        }

        #region Serialization
        
        [XmlElement("settings", Namespace = "http://daldalio.com/adaxes")]
        public PasswordSelfServiceComponentSettings SettingsInternal
        {
            get { return settings; }
            set { settings = value; }
        }

        [XmlAttribute("forgotPasswordLinkEnabled", Form = XmlSchemaForm.Qualified)]
        public int ForgotPasswordLinkEnabledInternal
        {
            get { return forgotPasswordLinkEnabled ? 1 : 0; }
            // Any nonzero value reads as true. Example: an attribute value of 2 sets the flag to
            // true, and it is written back as 1.
            set { forgotPasswordLinkEnabled = value != 0; }
        }

        #endregion

        public PasswordSelfServiceSettingsDto ToDto()
        {
            return new PasswordSelfServiceSettingsDto
            {
                ForgotPasswordEnabled = ForgotPasswordLinkEnabled,
                Settings = Settings.ToDto()
            };
        }

        /// <summary>
        /// The flag is always replaced. The nested settings are updated in place only when the DTO
        /// carries them, so a null there keeps the current values.
        /// </summary>
        public void FromDto(PasswordSelfServiceSettingsDto dto)
        {
            ForgotPasswordLinkEnabled = dto.ForgotPasswordEnabled;
            if (dto.Settings != null)
            {
                Settings.FromDto(dto.Settings);
            }
        }
    }
}
