/*
 * Bundles one user's self-service enrollment settings under a policy GUID. These are the question,
 * verification-code and authenticator-app parameter objects, plus whether account unlock is
 * enabled. Values are stored in read-only fields exactly as given, and no argument is checked. Any
 * of the three parameter objects may therefore be null, so consumers should test each one before
 * reading its members.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService
{
    public class PssUserEnrollmentParams
    {
        /// <summary>
        /// Stored as given, and Guid.Empty is not rejected.
        /// </summary>
        private readonly Guid policyGuid;
        private readonly PssQuestionsAuthParams questionsAuth;
        private readonly PssVerificationCodeAuthParams verificationCodeAuth;
        private readonly PssAuthApplicationParams authApp;
        private readonly bool unlockAccountEnabled;

        public PssUserEnrollmentParams(Guid policyGuid, PssQuestionsAuthParams questionsAuth, PssVerificationCodeAuthParams verificationCodeAuth, PssAuthApplicationParams authApp, bool unlockAccountEnabled)
        {
            this.policyGuid = policyGuid;
            this.questionsAuth = questionsAuth;
            this.verificationCodeAuth = verificationCodeAuth;
            this.authApp = authApp;
            this.unlockAccountEnabled = unlockAccountEnabled;
        }

        public Guid PolicyGuid
        {
            get { return policyGuid; }
        }

        public PssQuestionsAuthParams QuestionsAuth
        {
            get { return questionsAuth; }
        }

        public PssVerificationCodeAuthParams VerificationCodeAuth
        {
            get { return verificationCodeAuth; }
        }

        public PssAuthApplicationParams AuthApp
        {
            get { return authApp; }
        }

        public bool UnlockAccountEnabled
        {
            get { return unlockAccountEnabled; }
        }
    }
}
