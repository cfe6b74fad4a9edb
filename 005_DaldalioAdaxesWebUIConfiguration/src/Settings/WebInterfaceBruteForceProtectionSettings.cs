/*
 * Edits the web interface's brute-force protection options: an overall switch, delay, CAPTCHA and
 * security-question steps with attempt counts, a generic-error flag, and the question text and
 * answer. Load and Save move values between the properties and a BruteForceProtectionElement,
 * IsModified compares them, and CopyTo clones them. Load, Save and IsModified all need the element
 * assigned first. The question text goes through ConfigurationResourceHelper, which resolves it
 * from resources for the configuration type on Load and writes it back on Save. Both question
 * properties swap in a fallback value when given empty input.
 */
using System;
using System.Configuration;
using Daldalio.Adaxes.Web.Configuration.BruteForceProtection;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    internal class WebInterfaceBruteForceProtectionSettings : WebInterfaceSettingsImpl
    {
        BruteForceProtectionElement configurationObject;

        public WebInterfaceBruteForceProtectionSettings(string configurationType) : base(configurationType)
        {
        }

        #region WebInterfaceSettingsImpl

        public override object ConfigurationObject
        {
            get { return configurationObject; }
            set
            {
                // A value of any other type, or null, leaves the field null before the
                // cast-failure helper is called.
                configurationObject = value as BruteForceProtectionElement;
                if (configurationObject == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
                        typeof(BruteForceProtectionElement));
                }
            }
        }

        public override bool IsModified()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);
            BruteForceProtectionElement configObj = configurationObject;

            if (Enabled != configObj.Enabled)
            {
                return true;
            }

            if (DelayEnabled != configObj.DelayResponseInfo.Enabled)
            {
                return true;
            }

            if (AttemptsBeforeDelay != configObj.DelayResponseInfo.AttemptCount)
            {
                return true;
            }

            if (CaptchaEnabled != configObj.CaptchaInfo.Enabled)
            {
                return true;
            }

            if (AttemptsBeforeCaptcha != configObj.CaptchaInfo.AttemptCount)
            {
                return true;
            }

            if (GenericErrorEnabled != configObj.ShowGenericErrorMessage)
            {
                return true;
            }

            if (QuestionEnabled != configObj.SecurityQuestionInfo.Enabled)
            {
                return true;
            }

            if (AttemptsBeforeQuestion != configObj.SecurityQuestionInfo.AttemptCount)
            {
                return true;
            }

            // The answer is compared ignoring case, so "Blue" and "blue" count as equal.
            if (!oic.Equals(QuestionAnswer, configObj.SecurityQuestionInfo.Answer))
            {
                return true;
            }

            // When the element has no literal question text, the edited text is compared with the
            // resolved resource string. Otherwise it is compared with the literal string. Both
            // comparisons ignore case.
            if (string.IsNullOrEmpty(configObj.SecurityQuestionInfo.Question.String))
            {
                if (!oic.Equals(
                    QuestionText,
                    ConfigurationResourceHelper.GetResourceString(
                        ConfigurationType,
                        configObj.SecurityQuestionInfo.Question)))
                {
                    return true;
                }
            }
            else
            {
                if (!oic.Equals(QuestionText, configObj.SecurityQuestionInfo.Question.String))
                {
                    return true;
                }
            }

            return false;
        }

        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);
            BruteForceProtectionElement configObj = configurationObject;

            Enabled = configObj.Enabled;
            DelayEnabled = configObj.DelayResponseInfo.Enabled;
            AttemptsBeforeDelay = configObj.DelayResponseInfo.AttemptCount;
            CaptchaEnabled = configObj.CaptchaInfo.Enabled;
            AttemptsBeforeCaptcha = configObj.CaptchaInfo.AttemptCount;
            GenericErrorEnabled = configObj.ShowGenericErrorMessage;
            QuestionEnabled = configObj.SecurityQuestionInfo.Enabled;
            AttemptsBeforeQuestion = configObj.SecurityQuestionInfo.AttemptCount;
            // Resolves the question element against resources for ConfigurationType. The property
            // setter replaces an empty result with the text under the question's ResourceKey.
            QuestionText = ConfigurationResourceHelper.GetResourceString(
                ConfigurationType,
                configObj.SecurityQuestionInfo.Question);
            QuestionAnswer = configObj.SecurityQuestionInfo.Answer;
        }

        public override void Save()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);
            BruteForceProtectionElement configObj = configurationObject;

            configObj.Enabled = Enabled;
            configObj.DelayResponseInfo.Enabled = DelayEnabled;
            configObj.DelayResponseInfo.AttemptCount = AttemptsBeforeDelay;
            configObj.CaptchaInfo.Enabled = CaptchaEnabled;
            configObj.CaptchaInfo.AttemptCount = AttemptsBeforeCaptcha;
            configObj.ShowGenericErrorMessage = GenericErrorEnabled;
            configObj.SecurityQuestionInfo.Enabled = QuestionEnabled;
            configObj.SecurityQuestionInfo.AttemptCount = AttemptsBeforeQuestion;
            configObj.SecurityQuestionInfo.Answer = QuestionAnswer;
            // The question text goes back through the resource helper instead of being assigned to
            // the element directly, matching how Load read it.
            ConfigurationResourceHelper.SetResourceString(
                ConfigurationType,
                configObj.SecurityQuestionInfo.Question,
                QuestionText);
        }

        public override void CopyTo(object copy)
        {
            // A copy of another type, or null, is ignored without throwing.
            WebInterfaceBruteForceProtectionSettings protectionSettings =
                copy as WebInterfaceBruteForceProtectionSettings;
            if (protectionSettings == null)
            {
                return;
            }

            protectionSettings.Enabled = Enabled;
            protectionSettings.DelayEnabled = DelayEnabled;
            protectionSettings.AttemptsBeforeDelay = AttemptsBeforeDelay;
            protectionSettings.CaptchaEnabled = CaptchaEnabled;
            protectionSettings.AttemptsBeforeCaptcha = AttemptsBeforeCaptcha;
            protectionSettings.GenericErrorEnabled = GenericErrorEnabled;
            protectionSettings.QuestionEnabled = QuestionEnabled;
            protectionSettings.AttemptsBeforeQuestion = AttemptsBeforeQuestion;
            // Assigned through the property setters, so the copy also gets fallbacks in place of
            // empty values.
            protectionSettings.QuestionText = QuestionText;
            protectionSettings.QuestionAnswer = QuestionAnswer;
        }

        #endregion WebInterfaceSettingsImpl

        public bool Enabled { get; set; }

        public bool DelayEnabled { get; set; }

        public int AttemptsBeforeDelay { get; set; }

        public bool CaptchaEnabled { get; set; }

        public int AttemptsBeforeCaptcha { get; set; }

        public bool GenericErrorEnabled { get; set; }

        public bool QuestionEnabled { get; set; }

        public int AttemptsBeforeQuestion { get; set; }

        string questionText;
        internal string QuestionText
        {
            get
            {
                return questionText;
            }
            set
            {
                // Empty input falls back to the resource text for the question's ResourceKey, but
                // only once an element is assigned. Before that, empty text is stored as given.
                if (string.IsNullOrEmpty(value) && configurationObject != null)
                {
                    value = ConfigurationResourceHelper.GetResourceString(
                        ConfigurationType,
                        configurationObject.SecurityQuestionInfo.Question.ResourceKey);
                }
                questionText = value;
            }
        }

        string questionAnswer;
        internal string QuestionAnswer
        {
            get
            {
                return questionAnswer;
            }
            set
            {
                // A null or empty answer is replaced with the element class's default answer text,
                // so the property is never empty after a set.
                if (string.IsNullOrEmpty(value))
                {
                    value = BruteForceProtectionQuestionStepElement.DefaultAnswerText;
                }
                questionAnswer = value;
            }
        }

        /// <summary>
        /// Case-insensitive comparer used by IsModified for the question answer and question text.
        /// </summary>
        private static readonly StringComparer oic = StringComparer.OrdinalIgnoreCase;
    }
}
