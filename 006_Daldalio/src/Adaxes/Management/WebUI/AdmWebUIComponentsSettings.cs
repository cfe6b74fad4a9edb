/*
 * Holds the on/off switches for web interface components as an XML-serializable object whose root
 * element is componentsSettings. The switches cover favorites, basket, approvals, service
 * notifications, password self-service and each entry of the "My" menu. Every boolean is written
 * as an XML attribute of its own. The enrollment prompt frequency is an enum that XmlSerializer is
 * told to skip. It is written instead as an integer attribute through a separate public property
 * that casts to and from the enum, so both properties share one stored value.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebUI
{
    /// <summary>
    /// XmlSerializer rejects a document whose root element name or namespace differs from these, so
    /// both must match the stored XML.
    /// </summary>
    [XmlRoot("componentsSettings", Namespace = "http://daldalio.com/adaxes")]
    public class AdmWebUIComponentsSettings : AdmWebUIConfigurationSettingsContainer, IAdmWebUIComponentsSettings
    {
        /// <inheritdoc />
        [XmlAttribute("favoritesEnabled")]
        public bool FavoritesEnabled
        {
            // These auto-properties have no initializer in this class, so a flag whose attribute
            // is missing from the XML stays false.
            get;
            set;
        }

        /// <inheritdoc />
        [XmlAttribute("basketEnabled")]
        public bool BasketEnabled
        {
            get;
            set;
        }

        /// <inheritdoc />
        [XmlAttribute("passwordSelfServiceEnabled")]
        public bool PasswordSelfServiceEnabled
        {
            get;
            set;
        }

        /// <inheritdoc />
        [XmlAttribute("passwordSelfServiceEnrollInvitationEnabled")]
        public bool PasswordSelfServiceEnrollInvitationEnabled
        {
            get;
            set;
        }

        /// <inheritdoc />
        [XmlIgnore]
        public ADM_WEBUI_USERPSSPROMPTFREQUENCY_ENUM PromptUserToEnrollFrequency
        {
            // XmlIgnore keeps the enum out of the XML; its value is written and read through
            // PromptUserToEnrollFrequencyInternal, which uses this same property.
            get;
            set;
        }

        /// <inheritdoc />
        [XmlAttribute("approvalsEnabled")]
        public bool ApprovalsEnabled
        {
            get;
            set;
        }

        /// <inheritdoc />
        [XmlAttribute("serviceNotificationsEnabled")]
        public bool ServiceNotificationsEnabled
        {
            get;
            set;
        }

        /// <inheritdoc />
        [XmlAttribute("myMenuEnabled")]
        public bool MyMenuEnabled
        {
            get;
            set;
        }

        /// <inheritdoc />
        [XmlAttribute("myMenuWebUIEnabled")]
        public bool MyMenuWebUIEnabled
        {
            get;
            set;
        }

        /// <inheritdoc />
        [XmlAttribute("myMenuMyAccountEnabled")]
        public bool MyMenuMyAccountEnabled
        {
            get;
            set;
        }

        /// <inheritdoc />
        [XmlAttribute("myMenuMyApprovalsEnabled")]
        public bool MyMenuMyApprovalsEnabled
        {
            get;
            set;
        }

        /// <inheritdoc />
        [XmlAttribute("myMenuMyRequestsEnabled")]
        public bool MyMenuMyRequestsEnabled
        {
            get;
            set;
        }

        /// <inheritdoc />
        [XmlAttribute("myMenuMyManagedObjectsEnabled")]
        public bool MyMenuMyManagedObjectsEnabled
        {
            get;
            set;
        }

        /// <inheritdoc />
        [XmlAttribute("myMenuMyDepartmentEnabled")]
        public bool MyMenuMyDepartmentEnabled
        {
            get;
            set;
        }

        /// <inheritdoc />
        [XmlAttribute("myMenuMyTeamEnabled")]
        public bool MyMenuMyTeamEnabled
        {
            get;
            set;
        }

        /// <inheritdoc />
        [XmlAttribute("myMenuPssEnabled")]
        public bool MyMenuPssEnabled
        {
            // The password self-service menu entry and its enroll, re-enroll and disenroll entries
            // below each have a separate attribute, so they can be turned on or off one by one.
            get;
            set;
        }

        /// <inheritdoc />
        [XmlAttribute("myMenuPssEnrollEnabled")]
        public bool MyMenuPssEnrollEnabled
        {
            get;
            set;
        }

        /// <inheritdoc />
        [XmlAttribute("myMenuPssReenrollEnabled")]
        public bool MyMenuPssReenrollEnabled
        {
            get;
            set;
        }

        /// <inheritdoc />
        [XmlAttribute("myMenuPssDisenrollEnabled")]
        public bool MyMenuPssDisenrollEnabled
        {
            get;
            set;
        }

        /// <inheritdoc />
        [XmlAttribute("myMenuSettingsEnabled")]
        public bool MyMenuSettingsEnabled
        {
            get;
            set;
        }

        /// <inheritdoc />
        [XmlAttribute("myMenuSignOutEnabled")]
        public bool MyMenuSignOutEnabled
        {
            // Last of the menu switches; a new switch needs its own XmlAttribute name, or it is
            // serialized as an element named after the property.
            get;
            set;
        }


        /// <summary>
        /// Gets or sets <see cref="IAdmWebUIComponentsSettings.PromptUserToEnrollFrequency"/> value for serialization.
        /// </summary>
        [XmlAttribute("promptUserToEnrollFrequency")]
        public int PromptUserToEnrollFrequencyInternal
        {
            // Writes the enum's underlying number, so a member whose value is 2 appears as
            // promptUserToEnrollFrequency="2".
            get => (int)PromptUserToEnrollFrequency;
            // The cast accepts any int, so a number with no matching enum member is stored as that
            // number and not rejected.
            set => PromptUserToEnrollFrequency = (ADM_WEBUI_USERPSSPROMPTFREQUENCY_ENUM)value;
        }
    }
}
