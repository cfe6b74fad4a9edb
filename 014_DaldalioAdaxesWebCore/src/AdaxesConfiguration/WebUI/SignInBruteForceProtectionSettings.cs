/*
 * Carries the sign-in brute-force protection options as a fixed value. It holds a master switch
 * and three measures, each with its own enable flag and attempt count. It also holds a security
 * question text and answer, a generic-error flag, a warning limit and captcha settings. All values
 * are set by the constructor and only read through getters afterwards. Counts and strings are
 * stored without range or null checks; only the captcha settings are required.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    using System;

    [Serializable]
    public class SignInBruteForceProtectionSettings
    {
        private readonly bool enabled;

        private readonly bool captchaEnabled;

        private readonly int captchaAttemptsCount;

        private readonly bool delayResponseEnabled;

        private readonly int delayResponseAttemptsCount;

        private readonly bool securityQuestionEnabled;

        private readonly int securityQuestionAttemptsCount;

        private readonly string securityQuestionText;

        private readonly string securityQuestionAnswer;

        private readonly bool showGenericErrorMessageEnabled;

        private readonly int invalidLoginWarningLimit;

        /// <summary>
        /// Not marked readonly like the other fields, but only the constructor assigns it, so it
        /// stays fixed after construction as well.
        /// </summary>
        private CaptchaSettings captchaSettings;

        /// <summary>
        /// Takes every option positionally, so callers must keep the argument order: the bool and
        /// int pairs come as captcha, delay response, then security question. For example, the
        /// default built by WebUIConfigurationSnapshot passes false and 0 for every pair, null text
        /// and answer, false and 0 for the last two values.
        /// </summary>
        public SignInBruteForceProtectionSettings(
            bool enabled,
            bool captchaEnabled,
            int captchaAttemptsCount,
            bool delayResponseEnabled,
            int delayResponseAttemptsCount,
            bool securityQuestionEnabled,
            int securityQuestionAttemptsCount,
            string securityQuestionText,
            string securityQuestionAnswer,
            bool showGenericErrorMessageEnabled,
            int invalidLoginWarningLimit,
            CaptchaSettings captchaSettings)
        {
            // The captcha settings are the only argument rejected when null. A caller with no
            // captcha configuration must still pass an object, such as the one from
            // CaptchaSettings.CreateDefault that the snapshot default uses.
            if (captchaSettings == null)
            {
                throw new ArgumentNullException("captchaSettings");
            }

            this.enabled = enabled;
            this.captchaEnabled = captchaEnabled;
            this.captchaAttemptsCount = captchaAttemptsCount;
            this.delayResponseEnabled = delayResponseEnabled;
            this.delayResponseAttemptsCount = delayResponseAttemptsCount;
            this.securityQuestionEnabled = securityQuestionEnabled;
            this.securityQuestionAttemptsCount = securityQuestionAttemptsCount;
            this.securityQuestionText = securityQuestionText;
            this.securityQuestionAnswer = securityQuestionAnswer;
            this.showGenericErrorMessageEnabled = showGenericErrorMessageEnabled;
            this.invalidLoginWarningLimit = invalidLoginWarningLimit;
            this.captchaSettings = captchaSettings;
        }

        public bool Enabled
        {
            get { return enabled; }
        }

        public bool CaptchaEnabled
        {
            get { return captchaEnabled; }
        }

        public int CaptchaAttemptsCount
        {
            get { return captchaAttemptsCount; }
        }

        public bool DelayResponseEnabled
        {
            get { return delayResponseEnabled; }
        }

        public int DelayResponseAttemptsCount
        {
            get { return delayResponseAttemptsCount; }
        }

        public bool SecurityQuestionEnabled
        {
            get { return securityQuestionEnabled; }
        }

        public int SecurityQuestionAttemptsCount
        {
            get { return securityQuestionAttemptsCount; }
        }

        public string SecurityQuestionText
        {
            get { return securityQuestionText; }
        }

        public string SecurityQuestionAnswer
        {
            get { return securityQuestionAnswer; }
        }

        public bool ShowGenericErrorMessageEnabled
        {
            get { return showGenericErrorMessageEnabled; }
        }

        public int InvalidLoginWarningLimit
        {
            get { return invalidLoginWarningLimit; }
        }

        public CaptchaSettings CaptchaSettings
        {
            get { return captchaSettings; }
        }
    }
}
