using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    /// <summary>
    /// Settings of the control for cloud groups. The group type is stored as an integer attribute,
    /// and the enum is exposed separately.
    /// </summary>
    public class AzureGroupSettings
    {
        #region init

        private bool enabled;
        private AzureADGroupType groupType;
        private bool allowToEmailThisGroup;
        private bool sendCopiesOfChatsAndEvents;
        private bool hideGlobalAddressList;
        private bool email;
        private bool privacy;
        private bool isAssignableToRole;

        public AzureGroupSettings()
        {
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether the control is enabled.<br/>
        /// Note: If the control is disabled, settings are not displayed.
        /// </summary>
        [XmlAttribute("enabled")]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// Gets or sets a value defining the type of standard Azure AD group.
        /// </summary>
        [XmlIgnore]
        public AzureADGroupType GroupType
        {
            get { return groupType; }
            set { groupType = value; }
        }

        /// <summary>
        /// Gets or sets serialized value of <see cref="GroupType"/>.
        /// </summary>
        [XmlAttribute("groupType")]
        public int GroupTypeInternal
        {
            get { return (int)groupType; }
            set { groupType = (AzureADGroupType)value; }
        }

        /// <summary>
        /// Gets or sets a value defining whether it is allowed to email this group.
        /// </summary>
        [XmlAttribute("allowToEmailThisGroup")]
        public bool AllowToEmailThisGroup
        {
            get { return allowToEmailThisGroup; }
            set { allowToEmailThisGroup = value; }
        }

        /// <summary>
        /// Gets or sets a value defining whether it is allowed to send copies of group mail to individual participants.
        /// </summary>
        [XmlAttribute("sendCopiesOfChatsAndEvent")]
        public bool SendCopiesOfChatsAndEvents
        {
            get { return sendCopiesOfChatsAndEvents; }
            set { sendCopiesOfChatsAndEvents = value; }
        }

        /// <summary>
        /// Gets or sets a value defining whether it is hide this group in Global Address List.
        /// </summary>
        [XmlAttribute("hideGlobalAddressList")]
        public bool HideGlobalAddressList
        {
            get { return hideGlobalAddressList; }
            set { hideGlobalAddressList = value; }
        }

        /// <summary>
        /// Gets or sets a value defining whether to assign email.
        /// </summary>
        [XmlAttribute("email")]
        public bool Email
        {
            get { return email; }
            set { email = value; }
        }

        /// <summary>
        /// Gets or sets a value defining whether privacy is private or public.
        /// </summary>
        [XmlAttribute("privacy")]
        public bool Privacy
        {
            get { return privacy; }
            set { privacy = value; }
        }

        /// <summary>
        /// Gets or sets a value defining whether this groups can be assigned to directory roles (and administrative units).
        /// </summary>
        [XmlAttribute("isAssignableToRole")]
        public bool IsAssignableToRole
        {
            get { return isAssignableToRole; }
            set { isAssignableToRole = value; }
        }

        public Models.WebApp.WebInterfaceConfiguration.Common.AzureGroupSettingsDto ToDto()
            => new()
            {
                Enabled = Enabled,
                GroupType = GroupType,
                AllowToEmailThisGroup = AllowToEmailThisGroup,
                SendCopiesOfChatsAndEvents = SendCopiesOfChatsAndEvents,
                HideGlobalAddressList = HideGlobalAddressList,
                Email = Email,
                Privacy = Privacy,
                IsAssignableToRole = IsAssignableToRole,
            };

        /// <summary>
        /// Enabled and GroupType are always overwritten. The nullable DTO flags are applied only
        /// when present, so a null keeps the current value rather than resetting it to false.
        /// </summary>
        public void FromDto(Models.WebApp.WebInterfaceConfiguration.Common.AzureGroupSettingsDto dto)
        {
            Enabled = dto.Enabled;
            GroupType = dto.GroupType;
            if (dto.AllowToEmailThisGroup != null)
            {
                AllowToEmailThisGroup = dto.AllowToEmailThisGroup.Value;
            }
            if (dto.SendCopiesOfChatsAndEvents != null)
            {
                SendCopiesOfChatsAndEvents = dto.SendCopiesOfChatsAndEvents.Value;
            }
            if (dto.HideGlobalAddressList != null)
            {
                HideGlobalAddressList = dto.HideGlobalAddressList.Value;
            }
            if (dto.Email != null)
            {
                Email = dto.Email.Value;
            }
            if (dto.Privacy != null)
            {
                Privacy = dto.Privacy.Value;
            }
            if (dto.IsAssignableToRole != null)
            {
                IsAssignableToRole = dto.IsAssignableToRole.Value;
            }
        }
        #endregion
    }
}
