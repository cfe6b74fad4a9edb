/*
 * Holds sign-in page brute-force protection options. A master switch sits above three
 * countermeasures: captcha, delayed response and a security question, each with its own switch and
 * attempt count. There is also a generic error message switch and an invalid login warning limit.
 * All scalar options are XML attributes of bruteForceProtectionSettings. Captcha details are a
 * child element reached through CaptchaSettingsInternal, while the interface property
 * CaptchaSettings is kept out of XML. Values are stored as given, with no checks between switches
 * and counts.
 */
namespace Daldalio.Adaxes.Management.WebUI
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
    using System.ComponentModel;
    using System.Xml.Serialization;

    /// <summary>
    /// Brute-force attack protection configuration settings for sign-in page.
    /// </summary>
    [XmlRoot("bruteForceProtectionSettings", Namespace = AdaxesXml.NamespaceUri)]
    public class AdmWebUISignInBruteForceProtectionSettings : AdmWebUIConfigurationSettingsContainer, IAdmWebUISignInBruteForceProtectionSettings
    {
        private bool enabled;
        private bool captchaEnabled;
        /// <summary>
        /// Attempt counts accept any int, including zero or a negative, and are kept independently
        /// of their switches.
        /// </summary>
        private int captchaAttemptsCount;
        private bool delayResponseEnabled;
        private int delayResponseAttemptsCount;
        private bool securityQuestionEnabled;
        private int securityQuestionAttemptsCount;
        private string securityQuestionText;
        private string securityQuestionAnswer;
        private bool showGenericErrorMessageEnabled;
        private AdmWebUICaptchaSettings captchaSettings;

        /// <summary>
        /// Shared by the field initializer and the DefaultValue attribute, so both agree on 10000.
        /// </summary>
        internal const int InvalidLoginWarningLimitDefault = 10000;

        #region IAdmWebUISignInBruteForceProtectionSettings

        [XmlAttribute("enabled")]
        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        [XmlAttribute("captchaEnabled")]
        public bool CaptchaEnabled
        {
            get { return this.captchaEnabled; }
            set { this.captchaEnabled = value; }
        }

        [XmlAttribute("captchaAttemptsCount")]
        public int CaptchaAttemptsCount
        {
            get { return this.captchaAttemptsCount; }
            set { this.captchaAttemptsCount = value; }
        }

        [XmlAttribute("delayResponseEnabled")]
        public bool DelayResponseEnabled
        {
            get { return this.delayResponseEnabled; }
            set { this.delayResponseEnabled = value; }
        }

        [XmlAttribute("delayResponseAttemptsCount")]
        public int DelayResponseAttemptsCount
        {
            get { return this.delayResponseAttemptsCount; }
            set { this.delayResponseAttemptsCount = value; }
        }

        [XmlAttribute("securityQuestionEnabled")]
        public bool SecurityQuestionEnabled
        {
            get { return this.securityQuestionEnabled; }
            set { this.securityQuestionEnabled = value; }
        }

        [XmlAttribute("securityQuestionAttemptsCount")]
        public int SecurityQuestionAttemptsCount
        {
            get { return this.securityQuestionAttemptsCount; }
            set { this.securityQuestionAttemptsCount = value; }
        }

        [XmlAttribute("securityQuestionText")]
        public string SecurityQuestionText
        {
            get { return this.securityQuestionText; }
            set { this.securityQuestionText = value; }
        }

        [XmlAttribute("securityQuestionAnswer")]
        public string SecurityQuestionAnswer
        {
            get { return this.securityQuestionAnswer; }
            set { this.securityQuestionAnswer = value; }
        }

        [XmlAttribute("showGenericErrorMessageEnabled")]
        public bool ShowGenericErrorMessageEnabled
        {
            get { return this.showGenericErrorMessageEnabled; }
            set { this.showGenericErrorMessageEnabled = value; }
        }

        /// <summary>
        /// XmlSerializer omits the attribute while the value equals 10000, and a missing attribute
        /// leaves the field at its initial 10000, so the default survives a round trip. A limit of
        /// 500 is written as invalidLoginWarningLimit="500".
        /// </summary>
        [XmlAttribute("invalidLoginWarningLimit")]
        [DefaultValue(InvalidLoginWarningLimitDefault)]
        public int InvalidLoginWarningLimit
        {
            get
            {
                return _invalidLoginWarningLimit;
            }

            set
            {
                _invalidLoginWarningLimit = value;
            }
        }

        [XmlIgnore]
        public IAdmWebUICaptchaSettings CaptchaSettings
        {
            // With nothing stored, each call returns a new default instance without keeping it, so
            // the field stays null and no captchaSettings element is written.
            get { return this.captchaSettings ?? new AdmWebUICaptchaSettings(); }
            // Requires the concrete AdmWebUICaptchaSettings, and other implementations throw
            // InvalidCastException; null clears the stored settings.
            set { this.captchaSettings = (AdmWebUICaptchaSettings)value; }
        }
        #endregion

        #region Xml Serialization
        [XmlElement("captchaSettings", Namespace = AdaxesXml.NamespaceUri)]
        public AdmWebUICaptchaSettings CaptchaSettingsInternal
        {
            // Returns the field as is, so null here leaves the element out of the XML.
            get { return this.captchaSettings; }
            set { this.captchaSettings = value; }
        }
        #endregion

        private const string ns = AdaxesXml.NamespaceUri;

        private int _invalidLoginWarningLimit = InvalidLoginWarningLimitDefault;
    }
}
