/*
 * Holds automatic logon settings for the Web interface sign-in, including nested TOTP settings.
 * The logon type is a nullable field. When it is unset, AutoLogonType derives it from Enabled, and
 * it is written to XML as an int with -1 meaning unset. TOTP options are flattened into the
 * totpEnabled and totpApplication attributes of this element, and each accessor creates a default
 * TOTP settings object on first use. SAML settings and CopySamlSettingsFrom are not part of this
 * element's XML.
 */
namespace Daldalio.Adaxes.Management.WebUI
{
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
    using System.Xml.Serialization;

    /// <summary>
    /// Automatic logon configuration settings, container for two-factor authentication methods settings.
    /// </summary>
    [XmlRoot("autoLogonSettings", Namespace = AdaxesXml.NamespaceUri)]
    public class AdmWebUISignInAutoLogonSettings : AdmWebUIConfigurationSettingsContainer, IAdmWebUISignInAutoLogonSettings3
    {
        private bool enabled;
        private ADM_WEBUI_AUTOLOGONTYPE_ENUM? autoLogonType;
        private IAdmWebUISignInSamlSettings samlSettings;
        private IAdmWebUISignInTotpSettings totpSettings;
        private string configurationName;

        [XmlAttribute("enabled")]
        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        [XmlIgnore]
        public ADM_WEBUI_AUTOLOGONTYPE_ENUM AutoLogonType
        {
            // With no stored type, Enabled true gives ADM_WEBUI_AUTOLOGONTYPE_INVALID_CREDENTIALS
            // and false gives ADM_WEBUI_AUTOLOGONTYPE_DISABLED. Setting any value, DISABLED
            // included, ends this fallback.
            get { return this.autoLogonType != null ? this.autoLogonType.Value : this.Enabled ? ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_INVALID_CREDENTIALS : Interop.Adsi.Management.WebUI.ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_DISABLED; }
            set { this.autoLogonType = value; }
        }

        [XmlIgnore]
        public IAdmWebUISignInSamlSettings SamlSettings
        {
            get { return this.samlSettings; }
            set { this.samlSettings = value; }
        }

        [XmlIgnore]
        public string CopySamlSettingsFrom
        {
            get { return this.configurationName; }
            set { this.configurationName = value; }
        }

        public void PingIAdmWebUISignInAutoLogonSettings2() { }

        [XmlIgnore]
        public IAdmWebUISignInTotpSettings TotpSettings
        {
            get
            {
                // Never returns null: a null field, also after null was assigned, is replaced by a
                // new default AdmWebUISignInTotpSettings.
                if (this.totpSettings == null)
                {
                    this.totpSettings = new AdmWebUISignInTotpSettings();
                }
                return this.totpSettings;
            }
            set { this.totpSettings = value; }
        }

        public void PingIAdmWebUISignInAutoLogonSettings3() { }

        [XmlAttribute("autoLogonType")]
        public int AutoLogonTypeInternal
        {
            // An object with no explicit type writes autoLogonType="-1".
            get { return this.autoLogonType != null ? (int)this.autoLogonType.Value : -1; }
            set
            {
                // Any negative number clears the type; zero and above are cast to the enum as
                // given.
                if (value >= 0)
                {
                    this.autoLogonType = (ADM_WEBUI_AUTOLOGONTYPE_ENUM)value;
                    return;
                }
                this.autoLogonType = null;
            }
        }

        [XmlAttribute("totpEnabled")]
        public bool TotpEnabledInternal
        {
            get
            {
                // Serializing also creates the default TOTP object here, so totpEnabled is written
                // from a real instance.
                if (this.totpSettings == null)
                {
                    this.totpSettings = new AdmWebUISignInTotpSettings();
                }
                return this.totpSettings.Enabled;
            }
            set
            {
                if (this.totpSettings == null)
                {
                    this.totpSettings = new AdmWebUISignInTotpSettings();
                }
                this.totpSettings.Enabled = value;
            }
        }

        [XmlAttribute("totpApplication")]
        public int TotpApplicationInternal
        {
            get
            {
                if (this.totpSettings == null)
                {
                    this.totpSettings = new AdmWebUISignInTotpSettings();
                }
                return (int)this.totpSettings.TotpApplication;
            }
            set
            {
                if (this.totpSettings == null)
                {
                    this.totpSettings = new AdmWebUISignInTotpSettings();
                }
                // The int is cast to ADM_TOTPENROLLMENTAPPLICATION_ENUM as read. Attribute order
                // does not matter, since both TOTP attributes share the lazily created object.
                this.totpSettings.TotpApplication = (ADM_TOTPENROLLMENTAPPLICATION_ENUM)value;
            }
        }
    }
}
