/*
 * Describes the brute-force protection settings of the legacy web interface configuration.
 * Top-level flags and limits come from attributes, and three child elements set up the response
 * delay, CAPTCHA and security question steps. The two step types share Enabled and AttemptCount,
 * and the question step adds a question resource and an answer. The constructor registers each
 * child element as a ConfigurationProperty at run time, so each one can carry a prebuilt default
 * element, and then writes those defaults onto the live child elements.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.BruteForceProtection
{
    #region Class BruteForceProtectionElement
    public class BruteForceProtectionElement : ConfigurationElement
    {
        #region private members
        private const string sequrityQuestionPropName = "securityQuestionInfo";
        private ConfigurationProperty sequrityQuestionProp;

        private const string delayResponseInfoPropName = "delayResponseInfo";
        private ConfigurationProperty delayResponseInfoProp;

        private const string captchaInfoPropName = "captchaInfo";
        private ConfigurationProperty captchaInfoProp;
        #endregion

        #region constructor
        /// <summary>
        /// Runs before the configuration file's content is read into this instance, so values set
        /// by the Init methods act as defaults that the file can replace.
        /// </summary>
        public BruteForceProtectionElement()
        {
            InitDelayResponseInfo();
            InitCaptchaInfo();
            InitSecurityQuestionInfo();
        }
        #endregion

        #region public static properties

        /// <summary>
        /// Gets the name of the configuration element.
        /// </summary>
        /// <value>The name of the configuration element.</value>
        public const string TagName = "bruteForceProtection";

        #endregion
        #region protected properties
        /// <summary>
        /// Sealed, so no subclass can swap the collection that the constructor's Init methods add
        /// to.
        /// </summary>
        protected sealed override ConfigurationPropertyCollection Properties { get { return base.Properties; } }
        #endregion
        #region public properties

        /// <summary>
        /// Defaults to true here, while a step element's own Enabled defaults to false.
        /// </summary>
        [ConfigurationProperty("enabled", DefaultValue = true)]
        public bool Enabled
        {
            get { return (bool)this["enabled"]; }
            set { this["enabled"] = value; }
        }

        [ConfigurationProperty("showGenericErrorMessage", DefaultValue = false)]
        public bool ShowGenericErrorMessage
        {
            get { return (bool)this["showGenericErrorMessage"]; }
            set { this["showGenericErrorMessage"] = value; }
        }

        /// <summary>
        /// These three limits are plain integers with no validator, so zero or negative values from
        /// the file pass through unchanged.
        /// </summary>
        [ConfigurationProperty("invalidLoginWarningLimit", IsRequired = false, DefaultValue = 10000)]
        public int InvalidLoginWarningLimit
        {
            get { return (int)this["invalidLoginWarningLimit"]; }
            set { this["invalidLoginWarningLimit"] = value; }
        }

        [ConfigurationProperty("invalidAttemptIdleLifetime", IsRequired = false, DefaultValue = 30)]
        public int InvalidAttemptIdleLifetime
        {
            get { return (int)this["invalidAttemptIdleLifetime"]; }
            set { this["invalidAttemptIdleLifetime"] = value; }
        }

        [ConfigurationProperty("invalidAttemptsCleanupPeriod", IsRequired = false, DefaultValue = 30)]
        public int InvalidAttemptsCleanupPeriod
        {
            get { return (int)this["invalidAttemptsCleanupPeriod"]; }
            set { this["invalidAttemptsCleanupPeriod"] = value; }
        }

        /// <summary>
        /// Looked up through the ConfigurationProperty object built in InitDelayResponseInfo rather
        /// than by name, so it only works once the constructor has run that method.
        /// </summary>
        public BruteForceProtectionStepElement DelayResponseInfo
        {
            get { return (BruteForceProtectionStepElement)this[delayResponseInfoProp]; }
            set { this[delayResponseInfoProp] = value; }
        }

        public BruteForceProtectionStepElement CaptchaInfo
        {
            get { return (BruteForceProtectionStepElement)this[captchaInfoProp]; }
            set { this[captchaInfoProp] = value; }
        }

        public BruteForceProtectionQuestionStepElement SecurityQuestionInfo
        {
            get { return (BruteForceProtectionQuestionStepElement)this[sequrityQuestionProp]; }
            set { this[sequrityQuestionProp] = value; }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Follows the same three steps as the other Init methods: build a default element,
        /// register a property that carries it, then copy its values onto the element the indexer
        /// returns.
        /// </summary>
        private void InitCaptchaInfo()
        {
            BruteForceProtectionStepElement defaultValue = new BruteForceProtectionStepElement()
            {
                Enabled = true,
                AttemptCount = 2,
            };

            captchaInfoProp = new ConfigurationProperty(captchaInfoPropName, typeof(BruteForceProtectionStepElement), defaultValue, ConfigurationPropertyOptions.None);

            // Adding the property to the base collection is what makes the framework read and
            // write a captchaInfo child element.
            Properties.Add(captchaInfoProp);

            // Copies the defaults field by field onto the live child, so it holds Enabled true and
            // AttemptCount 2 even when the file has no captchaInfo element.
            CaptchaInfo.Enabled = defaultValue.Enabled;
            CaptchaInfo.AttemptCount = defaultValue.AttemptCount;
        }

        /// <summary>
        /// Uses the same defaults as the CAPTCHA step: enabled, AttemptCount 2.
        /// </summary>
        private void InitDelayResponseInfo()
        {
            BruteForceProtectionStepElement defaultValue = new BruteForceProtectionStepElement()
            {
                Enabled = true,
                AttemptCount = 2,
            };


            delayResponseInfoProp = new ConfigurationProperty(delayResponseInfoPropName, typeof(BruteForceProtectionStepElement), defaultValue, ConfigurationPropertyOptions.None);

            Properties.Add(delayResponseInfoProp);

            DelayResponseInfo.Enabled = defaultValue.Enabled;
            DelayResponseInfo.AttemptCount = defaultValue.AttemptCount;
        }

        private void InitSecurityQuestionInfo()
        {
            // The question step starts disabled, with AttemptCount 5, the shared default answer
            // text and a question given by a resource key.
            BruteForceProtectionQuestionStepElement defaultValue = new BruteForceProtectionQuestionStepElement()
            {
                Enabled = false,
                Answer = BruteForceProtectionQuestionStepElement.DefaultAnswerText,
                AttemptCount = 5,
                Question = new ResourceStringElement { ResourceKey = "Strings, BruteForceProtectionDefaultQuestion" }
            };

            sequrityQuestionProp = new ConfigurationProperty(sequrityQuestionPropName, typeof(BruteForceProtectionQuestionStepElement), defaultValue, ConfigurationPropertyOptions.None);

            Properties.Add(sequrityQuestionProp);

            SecurityQuestionInfo.Enabled = defaultValue.Enabled;
            SecurityQuestionInfo.Answer = defaultValue.Answer;
            SecurityQuestionInfo.AttemptCount = defaultValue.AttemptCount;
            // Writes through Question, so it relies on the getter returning an existing nested
            // ResourceStringElement.
            SecurityQuestionInfo.Question.ResourceKey = defaultValue.Question.ResourceKey;
        }
        #endregion
    }
    #endregion
    #region class BruteForceProtectionQuestionStepElement
    public class BruteForceProtectionQuestionStepElement : BruteForceProtectionStepElement {
        /// <summary>
        /// Serves both as the security question default in BruteForceProtectionElement and as the
        /// fallback in the Answer getter.
        /// </summary>
        public static string DefaultAnswerText { get { return "%employeeID%"; } }

        [ConfigurationProperty("question")]
        public ResourceStringElement Question {
            get { return (ResourceStringElement)this["question"]; }
            set { this["question"] = value; }
        }

        [ConfigurationProperty("answer")]
        public string Answer
        {
            get
            {
                // A missing or empty answer attribute yields DefaultAnswerText, so this getter
                // never returns null or empty, and an empty value set here reads back as the
                // default.
                string result = (string)this["answer"];
                if (string.IsNullOrEmpty(result))
                {
                    result = DefaultAnswerText;
                }
                return result;
            }
            set { this["answer"] = value; }
        }
    }
    #endregion
    #region class BruteForceProtectionStepElement

    /// <summary>
    /// When neither the file nor an owning element sets them, Enabled is false and AttemptCount is
    /// 0.
    /// </summary>
    public class BruteForceProtectionStepElement : ConfigurationElement
    {
        [ConfigurationProperty("enabled", DefaultValue = false)]
        public bool Enabled
        {
            get { return (bool)this["enabled"]; }
            set { this["enabled"] = value; }
        }

        /// <summary>
        /// invalid attempts occurred before step
        /// </summary>
        [ConfigurationProperty("attemptCount", DefaultValue = 0)]
        public int AttemptCount
        {
            get { return (int)this["attemptCount"]; }
            set { this["attemptCount"] = value; }
        }
    }
    #endregion
}
