/*
 * Holds the web UI settings for a password reset form: the default template, visibility and
 * editability of the password controls, unlock and SMS options, and a mode. It also holds two
 * nested option objects for the must-change-password and all-password settings. Interface-typed
 * and enum properties are hidden from XML; the Internal properties carry the same fields, the
 * nested objects as child elements and the mode as an int. The fields are declared at the end of
 * the class, and the two nested objects start as fresh instances.
 */
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
    [System.Serializable()]
    public class AdmWebUIResetPasswordSettings : IAdmWebUIResetPasswordSettings
    {
        [XmlAttribute("defaultTemplate")]
        public string DefaultTemplate
        {
            get { return defaultTemplate; }
            set { defaultTemplate = value; }
        }

        #region Password input
        [XmlAttribute("isPasswordReadOnly")]
        public bool IsPasswordReadOnly
        {
            get { return isPasswordReadOnly; }
            set { isPasswordReadOnly = value; }
        }

        [XmlAttribute("isGenerateLinkVisible")]
        public bool IsGenerateLinkVisible
        {
            get { return isGenerateLinkVisible; }
            set { isGenerateLinkVisible = value; }
        }
        [XmlAttribute("isSpelloutLinkVisible")]
        public bool IsSpelloutLinkVisible
        {
            get { return isSpelloutLinkVisible; }
            set { isSpelloutLinkVisible = value; }
        }
        [XmlAttribute("isViewPasswordPolicyLinkVisible")]
        public bool IsViewPasswordPolicyLinkVisible
        {
            get { return isViewPasswordPolicyLinkVisible; }
            set { isViewPasswordPolicyLinkVisible = value; }
        }
        #endregion

        #region Immediate Unlock
        [XmlAttribute("isUnlockAccountEnabled")]
        public bool IsUnlockAccountEnabled
        {
            get { return isUnlockAccountEnabled; }
            set { isUnlockAccountEnabled = value; }
        }
        #endregion

        #region SMS Verification
        [XmlAttribute("isSendSmsVerificationEnabled")]
        public bool IsSendSmsVerificationEnabled
        {
            get { return isSendSmsVerificationEnabled; }
            set { isSendSmsVerificationEnabled = value; }
        }
        #endregion

        #region Options

        [XmlAttribute("isModifyAccountOptionsEnabled")]
        public bool IsModifyAccountOptionsEnabled
        {
            get { return isModifyAccountOptionsEnabled; }
            set { isModifyAccountOptionsEnabled = value; }
        }

        /// <summary>
        /// Hidden from XML; ModeInternal persists it as an int.
        /// </summary>
        [XmlIgnore]
        public ADM_WEBUI_RESET_PASSWORD_OPS_MODE_ENUM Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        /// <summary>
        /// Read-only. Callers change the options through the returned object; replacing it is only
        /// possible through the Internal property.
        /// </summary>
        [XmlIgnore]
        public IAdmWebUIMustChangePasswordOptions MustChangePasswordOptions
        {
            get { return mustChangePasswordOptions; }
        }

        [XmlIgnore]
        public IAdmWebUIAllPasswordOptions AllPasswordOptions
        {
            get { return allPasswordOptions; }
        }
        #endregion
        #region Serialization Helpers

        [XmlElement("mustChangePasswordOptions",
          Namespace = "http://vendor.example/adaxes")]
        public AdmWebUIMustChangePasswordOptions MustChangePasswordOptionsInternal
        {
            get { return mustChangePasswordOptions; }
            // A null assignment, such as when the element is absent, installs a default object, so
            // this property never becomes null.
            set
            { mustChangePasswordOptions = value ?? new AdmWebUIMustChangePasswordOptions(); }
        }

        [XmlElement("allPasswordOptions",
          Namespace = "http://vendor.example/adaxes")]
        public AdmWebUIAllPasswordOptions AllPasswordOptionsInternal
        {
            get { return allPasswordOptions; }
            // Same null fallback as MustChangePasswordOptionsInternal, so AllPasswordOptions is
            // not null after loading.
            set { allPasswordOptions = value ?? new AdmWebUIAllPasswordOptions(); }
        }

        /// <summary>
        /// Any int is cast to the enum without a range check, so an unknown number becomes an
        /// unnamed enum value instead of failing.
        /// </summary>
        [XmlAttribute("mode")]
        public int ModeInternal
        {
            get { return (int)mode; }
            set
            { mode = (ADM_WEBUI_RESET_PASSWORD_OPS_MODE_ENUM)value; }
        }

        #endregion
        private string defaultTemplate;
        private bool isPasswordReadOnly;
        private bool isGenerateLinkVisible;
        private bool isSpelloutLinkVisible;
        private bool isViewPasswordPolicyLinkVisible;
        private bool isUnlockAccountEnabled;
        private bool isSendSmsVerificationEnabled;
        private bool isModifyAccountOptionsEnabled;
        private ADM_WEBUI_RESET_PASSWORD_OPS_MODE_ENUM mode;
        /// <summary>
        /// Created here so both nested option objects exist before XmlSerializer runs or when their
        /// elements are absent.
        /// </summary>
        private AdmWebUIMustChangePasswordOptions mustChangePasswordOptions = new AdmWebUIMustChangePasswordOptions();
        private AdmWebUIAllPasswordOptions allPasswordOptions = new AdmWebUIAllPasswordOptions();
    }
}
