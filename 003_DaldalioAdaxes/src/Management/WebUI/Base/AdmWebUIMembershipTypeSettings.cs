/*
 * Holds how the group membership type field appears in the web UI: whether it is shown, whether it
 * can be edited, and which membership type it starts with. The enum is written to XML as its
 * integer value through DefaultValueInternal, which shares the field with DefaultValue.
 */
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
    [System.Serializable]
    public class AdmWebUIMembershipTypeSettings : IAdmWebUIMembershipTypeSettings
    {
        private bool isVisible;
        private bool isReadOnly;
        private ADM_GROUPMEMBERSHIPTYPE_ENUM defaultValue;

        public AdmWebUIMembershipTypeSettings()
        { }

        public AdmWebUIMembershipTypeSettings(
            bool isVisible,
            bool isReadOnly,
            ADM_GROUPMEMBERSHIPTYPE_ENUM defaultValue)
        {
            this.isVisible = isVisible;
            this.isReadOnly = isReadOnly;
            this.defaultValue = defaultValue;
        }

        [XmlAttribute("isVisible")]
        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; }
        }

        [XmlAttribute("isReadOnly")]
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set { isReadOnly = value; }
        }

        /// <summary>
        /// Hidden from XML; DefaultValueInternal below persists the same field.
        /// </summary>
        [XmlIgnore]
        public ADM_GROUPMEMBERSHIPTYPE_ENUM DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        /// <summary>
        /// Stores the enum as an int. Reading casts any int back with no range check, so an unknown
        /// number such as 99 becomes an enum value with no named member rather than an error.
        /// </summary>
        [XmlAttribute("defaultValue")]
        public int DefaultValueInternal
        {
            get { return (int)defaultValue; }
            set { defaultValue = (ADM_GROUPMEMBERSHIPTYPE_ENUM)value; }
        }
    }
}
