/*
 * Adds a security question answer to the captcha id and text, and extends equality and hashing to
 * cover it.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
    public class BruteForceProtectionParameters : CaptchaParameters
    {
        private readonly string securityQuestionAnswer;


        public BruteForceProtectionParameters(
            string captchaId, string captchaText, string securityQuestionAnswer)
            : base(captchaId, captchaText)
        {
            this.securityQuestionAnswer = securityQuestionAnswer;
        }


        /// <summary>
        /// Hashing ignores case while Equals is ordinal, so answers that differ only in case
        /// compare unequal but hash alike, and equal objects always hash equally.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode()
                ^ (securityQuestionAnswer == null
                    ? 0
                    : StringComparer.OrdinalIgnoreCase.GetHashCode(securityQuestionAnswer));
        }


        public override bool Equals(object obj)
        {
            // The base check compares captcha id and text and rejects anything that is not a
            // CaptchaParameters; the cast below then rejects a plain CaptchaParameters.
            if (!base.Equals(obj))
            {
                return false;
            }

            var castedObj = obj as BruteForceProtectionParameters;
            if (castedObj == null)
            {
                return false;
            }

            // Reference identity, since neither class overloads the == operator.
            if (this == castedObj)
            {
                return true;
            }

            // Emulating indexes in DB. Sensitive to case and width
            if (!StringComparer.Ordinal.Equals(securityQuestionAnswer, castedObj.SecurityQuestionAnswer))
            {
                return false;
            }

            return true;
        }


        #region Properties
        public string SecurityQuestionAnswer => securityQuestionAnswer;
        #endregion
    }
}
