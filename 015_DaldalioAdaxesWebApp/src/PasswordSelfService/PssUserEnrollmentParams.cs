using System;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
    /// <summary>
    /// Represents effective user's enrollment policy parameters.
    /// </summary>
    public class PssUserEnrollmentParams
    {
        Guid policyGuid;
        PssQuestionsAndAnswersAuthParams questionsAndAnswersAuth;
        PssVerificationCodeAuthParams verificationCodeAuth;
        PssTotpAuthParams totpAuth;
        bool unlockAccountEnabled;


        /// <summary>
        /// Initializes a new instance of the <see cref="PssUserEnrollmentParams"/> class.
        /// </summary>
        /// <param name="policyGuid">
        /// A GUID of a PSS policy.
        /// </param>
        /// <param name="questionsAndAnswersAuth">
        /// Questions and answers authentication parameters.
        /// </param>
        /// <param name="verificationCodeAuth">
        /// The code-based authentication methods params.
        /// </param>
        /// <param name="totpAuth">
        /// Time-based one-time password (TOTP) authentication method params.
        /// </param>
        /// <param name="unlockAccountEnabled">
        /// If true, the user is allowed to unlock his/her account.
        /// </param>
        public PssUserEnrollmentParams(
            Guid policyGuid,
            PssQuestionsAndAnswersAuthParams questionsAndAnswersAuth,
            PssVerificationCodeAuthParams verificationCodeAuth,
            PssTotpAuthParams totpAuth,
            bool unlockAccountEnabled)
        {
            // None of the parts are null-checked, so any of the method parameter objects may be
            // null and consumers must check before use.
            this.policyGuid = policyGuid;
            this.questionsAndAnswersAuth = questionsAndAnswersAuth;
            this.verificationCodeAuth = verificationCodeAuth;
            this.totpAuth = totpAuth;
            this.unlockAccountEnabled = unlockAccountEnabled;
        }


        /// <summary>
        /// Gets a GUID of a PSS policy.
        /// </summary>
        public Guid PolicyGuid
        {
            get { return this.policyGuid; }
        }

        /// <summary>
        /// Gets questions and answers authentication parameters.
        /// </summary>
        public PssQuestionsAndAnswersAuthParams QuestionsAndAnswersAuth
        {
            get { return this.questionsAndAnswersAuth; }
        }

        /// <summary>
        /// Gets parameters of mail and SMS based code authentication.
        /// </summary>
        public PssVerificationCodeAuthParams VerificationCodeAuth
        {
            get { return this.verificationCodeAuth; }
        }

        /// <summary>
        /// Gets Time-based one-time Password (TOTP) authentication method params.
        /// </summary>
        public PssTotpAuthParams TotpAuth
        {
            get { return this.totpAuth; }
        }

        /// <summary>
        /// Gets a value indicating whether the user is allowed to unlock his/her account.
        /// </summary>
        public bool UnlockAccountEnabled
        {
            get { return this.unlockAccountEnabled; }
        }
    }
}
