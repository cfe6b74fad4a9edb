using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    /// <summary>
    /// Describes properties related to changing password of an object.
    /// </summary>
    public class AllPasswordRelatedOptions
    {
        #region init

        private bool isVisible;
        private bool isReadOnly;
        private bool mustChangePasswordAtNextLogonDefaultValue;
        private bool cannotChangePasswordDefaultValue;
        private bool passwordNeverExpiresDefaultValue;
        private bool loadAccountOptionsForSingleUser;

        /// <summary>
        /// Gets or sets whether all settings related to changing password are visible or hidden.
        /// </summary>
        [XmlAttribute("isVisible")]
        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; }
        }

        /// <summary>
        /// Gets or sets whether all settings related to changing password are editable.
        /// </summary>
        [XmlAttribute("isReadOnly")]
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set { isReadOnly = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user(s) should be required to change password at next log on, by default.
        /// </summary>
        [XmlAttribute("mustChangePasswordAtNextLogonDefaultValue")]
        public bool MustChangePasswordAtNextLogonDefaultValue
        {
            get { return mustChangePasswordAtNextLogonDefaultValue; }
            set { mustChangePasswordAtNextLogonDefaultValue = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user(s) should not be allowed to change the password by default.
        /// </summary>
        [XmlAttribute("cannotChangePasswordDefaultValue")]
        public bool CannotChangePasswordDefaultValue
        {
            get { return cannotChangePasswordDefaultValue; }
            set { cannotChangePasswordDefaultValue = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not password never expires, by default.
        /// </summary>
        [XmlAttribute("passwordNeverExpiresDefaultValue")]
        public bool PasswordNeverExpiresDefaultValue
        {
            get { return passwordNeverExpiresDefaultValue; }
            set { passwordNeverExpiresDefaultValue = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to load default values of the options in the UI.
        /// </summary>
        [XmlAttribute("loadAccountOptionsForSingleUser")]
        public bool LoadAccountOptionsForSingleUser
        {
            get { return loadAccountOptionsForSingleUser; }
            set { loadAccountOptionsForSingleUser = value; }
        }

        /// <summary>
        /// The DTO names differ from the XML names: LoadAccountOptionsForSingleUser travels as
        /// UseCurrentOptionsForSingleUser, and MustChangePasswordAtNextLogonDefaultValue travels as
        /// MustChangePasswordDefaultValue. Keep both directions in step when renaming.
        /// </summary>
        public Models.WebApp.WebInterfaceConfiguration.Common.AllPasswordRelatedOptionsDto ToDto()
            => new()
            {
                Visible = IsVisible,
                ReadOnly = IsReadOnly,
                MustChangePasswordDefaultValue = MustChangePasswordAtNextLogonDefaultValue,
                CannotChangePasswordDefaultValue = CannotChangePasswordDefaultValue,
                PasswordNeverExpiresDefaultValue = PasswordNeverExpiresDefaultValue,
                UseCurrentOptionsForSingleUser = LoadAccountOptionsForSingleUser,
            };

        /// <summary>
        /// Every field is overwritten, with no null checks, so dto must not be null. Afterwards
        /// nothing from the previous state survives.
        /// </summary>
        public void FromDto(Models.WebApp.WebInterfaceConfiguration.Common.AllPasswordRelatedOptionsDto dto)
        {
            IsVisible = dto.Visible;
            IsReadOnly = dto.ReadOnly;
            MustChangePasswordAtNextLogonDefaultValue = dto.MustChangePasswordDefaultValue;
            CannotChangePasswordDefaultValue = dto.CannotChangePasswordDefaultValue;
            PasswordNeverExpiresDefaultValue = dto.PasswordNeverExpiresDefaultValue;
            LoadAccountOptionsForSingleUser = dto.UseCurrentOptionsForSingleUser;
        }
        #endregion

    }
}
