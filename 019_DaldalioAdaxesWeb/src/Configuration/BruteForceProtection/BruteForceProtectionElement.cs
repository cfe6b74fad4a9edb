using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Web.Configuration.BruteForceProtection
{
    /// <summary>
    /// Represents a configuration element that describes Brute-Force Protection from Adaxes Web Interface.
    /// </summary>
    public class BruteForceProtectionElement : ConfigurationElement
    {
        #region Private members

        /// <summary>
        /// The constant name keeps its existing spelling; the XML name it holds is what config
        /// files must use.
        /// </summary>
        private const string sequrityQuestionPropName = "securityQuestionInfo";
        private const string delayResponseInfoPropName = "delayResponseInfo";
        private const string captchaInfoPropName = "captchaInfo";

        /// <summary>
        /// Name of the brute-force protecction web.config element
        /// </summary>
        public const string TagName = "bruteForceProtection";

        /// <summary>
        /// These three properties are built in code instead of by attributes, so their defaults can
        /// be full element instances.
        /// </summary>
        private ConfigurationProperty sequrityQuestionProp;
        private ConfigurationProperty delayResponseInfoProp;
        private ConfigurationProperty captchaInfoProp;

        #endregion Private members

        #region Constructor

        /// <summary>
        /// Initialize a new instance of class <see cref="T:Daldalio.Adaxes.Web.Configuration.BruteForceProtection.BruteForceProtectionElement" />.
        /// </summary>
        public BruteForceProtectionElement()
        {
            // All three properties are added to Properties before any getter is used: Mono's
            // ConfigurationElement takes its property list once, at the first read.
            InitDelayResponseInfo();
            InitCaptchaInfo();
            InitSecurityQuestionInfo();
            CopyDefaults();
        }

        /// <summary>
        /// Gets the collection of properties of stored element.
        /// </summary>
        /// <returns>
        /// The <see cref="T:System.Configuration.ConfigurationPropertyCollection" /> of properties for the element.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly",
            Justification = "See comments on the use of the Add(ConfigurationProperty) method that follow.")]
        protected sealed override ConfigurationPropertyCollection Properties
        {
            get
            {
                // We need to expose properties via the Properties collection for the
                // sake of some internal methods (like OnDeserializeUnrecognizedAttribute)
                // even though the configuration class contains the strongly typed public
                // properties.
                return base.Properties;
            }
        }

        #endregion Constructor

        #region Public properties

        #region Configuration properties

        /// <summary>
        /// Gets or sets value indicates that Brute-force Protection is enabled or disabled.
        /// </summary>
        [ConfigurationProperty("enabled", DefaultValue = true)]
        public bool Enabled
        {
            get { return (bool)this["enabled"]; }
            set { this["enabled"] = value; }
        }

        /// <summary>
        /// Gets or sets the value indicates that next "invalid logon attempt" error message should be replaced  
        /// by more generic text "Network access denied. Contact your system administrator."
        /// </summary>
        [ConfigurationProperty("showGenericErrorMessage", DefaultValue = false)]
        public bool ShowGenericErrorMessage
        {
            get { return (bool)this["showGenericErrorMessage"]; }
            set { this["showGenericErrorMessage"] = value; }
        }

        /// <summary>
        /// Gets or sets the limit of invalid logon attempts.
        /// </summary>
        [ConfigurationProperty("invalidLoginWarningLimit", IsRequired = false, DefaultValue = 10000)]
        public int InvalidLoginWarningLimit
        {
            get { return (int)this["invalidLoginWarningLimit"]; }
            set { this["invalidLoginWarningLimit"] = value; }
        }

        /// <summary>
        /// Gets or sets the lifetime of last invalid attempt in seconds.
        /// </summary>
        [ConfigurationProperty("invalidAttemptIdleLifetime", IsRequired = false, DefaultValue = 30)]
        public int InvalidAttemptIdleLifetime
        {
            get { return (int)this["invalidAttemptIdleLifetime"]; }
            set { this["invalidAttemptIdleLifetime"] = value; }
        }

        /// <summary>
        /// Gets or sets the invalid attempts cleanup period in seconds.
        /// </summary>
        [ConfigurationProperty("invalidAttemptsCleanupPeriod", IsRequired = false, DefaultValue = 30)]
        public int InvalidAttemptsCleanupPeriod
        {
            get { return (int)this["invalidAttemptsCleanupPeriod"]; }
            set { this["invalidAttemptsCleanupPeriod"] = value; }
        }

        #region Delay Info

        /// <summary>
        /// Gets or sets the settings of the delayed response feature.
        /// </summary>
        public BruteForceProtectionStepElement DelayResponseInfo
        {
            get { return (BruteForceProtectionStepElement)this[delayResponseInfoProp]; }
            set { this[delayResponseInfoProp] = value; }
        }

        #endregion Delay Info

        #region CAPTCHA Info

        /// <summary>
        /// Gets or sets the settings of the CAPTCHA feature.
        /// </summary>
        public BruteForceProtectionStepElement CaptchaInfo
        {
            get { return (BruteForceProtectionStepElement)this[captchaInfoProp]; }
            set { this[captchaInfoProp] = value; }
        }

        #endregion CAPTCHA Info

        #region Security Question Info

        /// <summary>
        /// Gets or sets the settings of the security question feature.
        /// </summary>
        public BruteForceProtectionQuestionStepElement SecurityQuestionInfo
        {
            get { return (BruteForceProtectionQuestionStepElement)this[sequrityQuestionProp]; }
            set { this[sequrityQuestionProp] = value; }
        }

        #endregion Security Question Info

        #endregion Configuration properties

        #endregion Public properties

        #region Private methods

        private void InitCaptchaInfo()
        {
            var settings = new BruteForceProtectionStepElement() { Enabled = true, AttemptCount = 2 };
            captchaInfoProp = new ConfigurationProperty(captchaInfoPropName,
                typeof (BruteForceProtectionStepElement), settings, ConfigurationPropertyOptions.None);
            
            // The property must be added before CaptchaInfo is read, because the getter looks it
            // up by this property object.
            Properties.Add(captchaInfoProp);
        }

        private void InitDelayResponseInfo()
        {
            var settings = new BruteForceProtectionStepElement() { Enabled = true, AttemptCount = 2 };
            delayResponseInfoProp = new ConfigurationProperty(delayResponseInfoPropName,
                typeof(BruteForceProtectionStepElement), settings, ConfigurationPropertyOptions.None);

            // Same pattern as the CAPTCHA step: register the property; CopyDefaults copies the
            // defaults of enabled and 2 attempts into the live element.
            Properties.Add(delayResponseInfoProp);
        }

        private void InitSecurityQuestionInfo()
        {
            // The question step is off by default and triggers after 5 attempts; the question text
            // comes from a resource key.
            var settings = new BruteForceProtectionQuestionStepElement()
            {
                Enabled = false,
                Answer = BruteForceProtectionQuestionStepElement.DefaultAnswerText,
                AttemptCount = 5,
                Question = new ResourceStringElement()
                {
                     ResourceKey = "Strings, BruteForceProtectionDefaultQuestion"
                }
            };

            sequrityQuestionProp = new ConfigurationProperty(sequrityQuestionPropName,
                typeof (BruteForceProtectionQuestionStepElement), settings, ConfigurationPropertyOptions.None);
            
            // The property is registered before SecurityQuestionInfo is read.
            Properties.Add(sequrityQuestionProp);
        }

        /// <summary>
        /// The default elements passed to the properties are not applied to the live elements, so
        /// their values are copied across explicitly; the nested Question element receives the
        /// resource key directly.
        /// </summary>
        private void CopyDefaults()
        {
            var settings = (BruteForceProtectionStepElement)captchaInfoProp.DefaultValue;
            CaptchaInfo.Enabled = settings.Enabled;
            CaptchaInfo.AttemptCount = settings.AttemptCount;

            settings = (BruteForceProtectionStepElement)delayResponseInfoProp.DefaultValue;
            DelayResponseInfo.Enabled = settings.Enabled;
            DelayResponseInfo.AttemptCount = settings.AttemptCount;

            var question = (BruteForceProtectionQuestionStepElement)sequrityQuestionProp.DefaultValue;
            SecurityQuestionInfo.Enabled = question.Enabled;
            SecurityQuestionInfo.Answer = question.Answer;
            SecurityQuestionInfo.AttemptCount = question.AttemptCount;
            SecurityQuestionInfo.Question.ResourceKey = question.Question.ResourceKey;
        }
        #endregion Private methods
    }
}
