/*
 * Carries the outcome shown after a brute-force-protected operation fails: which kind of check
 * failed, an operation-specific error code, and whether the captcha and the security question
 * should be displayed. It is built either from a ProtectableOperationFailedException, whose error
 * source is translated into a BruteForceProtectionErrorType, or directly from an error type. Both
 * public constructors chain to the protected one, which stores only the two display flags.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection
{
    public class BruteForceProtectionErrorData
    {
        private readonly BruteForceProtectionErrorType errorType;
        /// <summary>
        /// Set only by the exception-based constructor; otherwise it stays 0.
        /// </summary>
        private readonly int customErrorType;
        private readonly bool displayCaptcha;
        private readonly bool displaySecurityQuestion;


        public BruteForceProtectionErrorData(
            ProtectableOperationFailedException protectableOperationException,
            bool displayCaptcha,
            bool displaySecurityQuestion)
            : this(displayCaptcha, displaySecurityQuestion)
        {
            if (protectableOperationException == null)
            {
                throw new ArgumentNullException("protectableOperationException");
            }

            customErrorType = protectableOperationException.ErrorType;

            // An error source other than these three cases leaves errorType at its enum default.
            switch (protectableOperationException.ErrorSource)
            {
                case ProtectableOperationErrorSource.Captcha:
                    errorType = BruteForceProtectionErrorType.Captcha;
                    break;
                case ProtectableOperationErrorSource.SecurityQuestionAnswer:
                    errorType = BruteForceProtectionErrorType.SecurityQuestionAnswer;
                    break;
                case ProtectableOperationErrorSource.Operation:
                    errorType = BruteForceProtectionErrorType.Custom;
                    break;
            }
        }


        public BruteForceProtectionErrorData(
            BruteForceProtectionErrorType errorType,
            bool displayCaptcha,
            bool displaySecurityQuestion) : this(displayCaptcha, displaySecurityQuestion)
        {
            this.errorType = errorType;
        }


        /// <summary>
        /// Used alone by derived classes, this leaves errorType at its default and customErrorType
        /// at 0.
        /// </summary>
        protected BruteForceProtectionErrorData(bool displayCaptcha, bool displaySecurityQuestion)
        {
            this.displayCaptcha = displayCaptcha;
            this.displaySecurityQuestion = displaySecurityQuestion;
        }


        #region Properties
        public BruteForceProtectionErrorType ErrorType => errorType;


        public int CustomErrorType => customErrorType;

        public bool DisplayCaptcha => displayCaptcha;

        public bool DisplaySecurityQuestion => displaySecurityQuestion;
        #endregion
    }
}
