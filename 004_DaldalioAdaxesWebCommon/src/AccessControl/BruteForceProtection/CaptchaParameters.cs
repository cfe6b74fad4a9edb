/*
 * Captcha id and typed text held as a value object, compared exactly, character by character, but
 * hashed without regard to case.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
    public class CaptchaParameters
    {
        /// <summary>
        /// XORed with both field hashes; a null field contributes 0, so an instance with both
        /// fields null hashes to this seed.
        /// </summary>
        private const int HashSeed = 806088323;

        private readonly string captchaId;
        private readonly string captchaText;


        public CaptchaParameters(string captchaId, string captchaText)
        {
            this.captchaId = captchaId;
            this.captchaText = captchaText;
        }


        public override int GetHashCode()
        {
            // Case-insensitive hashes keep ordinal-equal instances hashing equally, as required by
            // Equals below.
            return HashSeed
                ^ (captchaId == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(captchaId))
                ^ (captchaText == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(captchaText));
        }


        public override bool Equals(object obj)
        {
            var castedObj = obj as CaptchaParameters;
            if (castedObj == null)
            {
                return false;
            }

            if (this == castedObj)
            {
                return true;
            }

            // Emulating indexes in DB. Sensitive to case and width
            if (!StringComparer.Ordinal.Equals(captchaId, castedObj.CaptchaId))
            {
                return false;
            }

            // Ordinal comparison treats two nulls as equal and a null against a string as unequal.
            if (!StringComparer.Ordinal.Equals(captchaText, castedObj.CaptchaText))
            {
                return false;
            }

            return true;
        }


        public string CaptchaId => captchaId;

        public string CaptchaText => captchaText;
    }
}
