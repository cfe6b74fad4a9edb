/*
 * Holds the options for showing account and password statuses, stored as XML attributes and copied
 * to and from a data transfer object. The status set lives in one field that two properties share:
 * DisplayStatus for code and an integer property for XML. ToDto copies every value out. FromDto
 * always takes the enabled flag, but keeps each other current value when the object leaves it
 * unset.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Management.WebInterface.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;


namespace Daldalio.Adaxes.Management.WebInterface.Browsing
{
    /// <summary>
    /// Represents status panel view options.
    /// </summary>
    [XmlRoot("browsingAccountPasswordStatusSettings", Namespace = "http://vendor.example/adaxes")]
    public class AccountAndPasswordStatusesSettings : ConfigurationSettingsContainer
    {
        #region Private fields

        private bool displayStatusEnabled;
        /// <summary>
        /// Backs both DisplayStatus and ObjectViewDisplayStatusInternal, so a write through either
        /// one is seen by the other.
        /// </summary>
        private AccountPasswordStatuses displayStatus;

        private int accountExpirationAfterDays;
        private int passwordExpirationAfterDays;

        #endregion


        #region Public properties


        [XmlAttribute("displayStatusEnabled")]
        public bool DisplayStatusEnabled
        {
            get { return displayStatusEnabled; }
            set { displayStatusEnabled = value; }
        }

        /// <summary>
        /// Kept out of XML here; the same value is written and read as a number through the
        /// displayStatus attribute below.
        /// </summary>
        [XmlIgnore]
        public AccountPasswordStatuses DisplayStatus
        {
            get { return displayStatus; }
            set { displayStatus = value; }
        }

        [XmlAttribute("accountExpirationAfterDays")]
        public int AccountExpirationAfterDays
        {
            get { return accountExpirationAfterDays; }
            set { accountExpirationAfterDays = value; }
        }

        [XmlAttribute("passwordExpirationAfterDays")]
        public int PasswordExpirationAfterDays
        {
            get { return passwordExpirationAfterDays; }
            set { passwordExpirationAfterDays = value; }
        }
        
        /// <summary>
        /// Integer view of displayStatus for XML. The cast takes any integer, so a number with no
        /// matching enum member is stored unchanged.
        /// </summary>
        [XmlAttribute("displayStatus")]
        public int ObjectViewDisplayStatusInternal
        {
            get { return (int)displayStatus; }
            set { displayStatus = (AccountPasswordStatuses)value; }
        }
        
        #endregion

        public AccountPasswordStatusSettingsDto ToDto()
        {
            return new AccountPasswordStatusSettingsDto()
            {
                Enabled = this.DisplayStatusEnabled,
                Statuses = this.DisplayStatus,
                AccountExpirationDays = this.AccountExpirationAfterDays,
                PasswordExpirationDays = this.PasswordExpirationAfterDays
            };
        }

        /// <summary>
        /// Works as a partial update. For example, a dto with Enabled true and only
        /// PasswordExpirationDays set to 30 turns the panel on and sets password days to 30. The
        /// statuses and account days keep their old values. A null dto throws at the first line.
        /// </summary>
        public void FromDto(AccountPasswordStatusSettingsDto dto)
        {
            this.DisplayStatusEnabled = dto.Enabled;
            if (dto.Statuses.HasValue)
            {
                this.DisplayStatus = dto.Statuses.Value;
            }
            if(dto.AccountExpirationDays.HasValue)
            {
                this.AccountExpirationAfterDays = dto.AccountExpirationDays.Value;
            }
            if (dto.PasswordExpirationDays.HasValue)
            {
                this.PasswordExpirationAfterDays = dto.PasswordExpirationDays.Value;
            }
        }
    }
}
