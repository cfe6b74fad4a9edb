/*
 * Immutable snapshot telling the sign-in page whether to show the captcha and the security
 * question, and which question text to show.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
    public class BruteForceProtectionStatus
    {
        private readonly bool isCaptchaVisible;
        private readonly bool isSecurityQuestionVisible;
        /// <summary>
        /// Stored as given, null included; nothing here ties it to the visibility flag.
        /// </summary>
        private readonly string securityQuestion;


        public BruteForceProtectionStatus(
            bool isCaptchaVisible, bool isSecurityQuestionVisible, string securityQuestion)
        {
            this.isCaptchaVisible = isCaptchaVisible;
            this.isSecurityQuestionVisible = isSecurityQuestionVisible;
            this.securityQuestion = securityQuestion;
        }


        public bool IsCaptchaVisible => isCaptchaVisible;

        public bool IsSecurityQuestionVisible => isSecurityQuestionVisible;

        public string SecurityQuestion => securityQuestion;
    }
}
