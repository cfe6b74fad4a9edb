/*
 * Holds the web UI options for the "must change password at next logon" choice: whether it is
 * shown, whether it is locked, and its starting value. Each is a direct XML attribute, and all
 * three default to false.
 */
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
    [System.Serializable]
    public class AdmWebUIMustChangePasswordOptions : IAdmWebUIMustChangePasswordOptions
    {
        private bool isVisible;
        private bool isReadOnly;
        private bool mustChangePasswordAtNextLogonDefaultValue;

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

        [XmlAttribute("mustChangePasswordAtNextLogonDefaultValue")]
        public bool MustChangePasswordAtNextLogonDefaultValue
        {
            get { return mustChangePasswordAtNextLogonDefaultValue; }
            set { mustChangePasswordAtNextLogonDefaultValue = value; }
        }
    }
}
