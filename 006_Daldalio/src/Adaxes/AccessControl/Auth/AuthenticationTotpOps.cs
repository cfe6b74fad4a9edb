/*
 * Drives TOTP enrollment and one-time-password checks for one application within a sign-in
 * session. Every operation locks on the authenticator's SyncRoot. GenerateSecretKey must come
 * first, because PreCheckSecretKey and Enroll use the secret it remembers. A successful Enroll or
 * Verify marks the session verified. Failures there are passed to the authenticator's failed
 * sign-in handling and then rethrown. Without enrollment ops, IsEnrolled is null, the length is 0
 * and the operations throw.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    internal class AuthenticationTotpOps : AdmMarshalByRefObject, IAuthenticationTotpOps
    {
        public AuthenticationTotpOps(ExplicitCredAuthenticator authenticator,
            ADM_TOTPENROLLMENTAPPLICATION_ENUM application,
            IAdmTotpEnrollmentOps userEnrollmentOps)
        {
            this.authenticator = authenticator;
            this.application = application;
            this.userEnrollmentOps = userEnrollmentOps;
        }

        public ADM_TOTPENROLLMENTAPPLICATION_ENUM Application => application;

        public bool? IsEnrolled
        {
            get
            {
                lock (authenticator.SyncRoot)
                {
                    // Null without enrollment ops. Otherwise, it tells whether this application is
                    // among those the user is enrolled in.
                    return userEnrollmentOps?.GetApplicationsUserEnrolledIn().Contains(application) ?? null;
                }
            }
        }

        public int OneTimePasswordLength
        {
            get
            {
                lock (authenticator.SyncRoot)
                {
                    return userEnrollmentOps?.OneTimePasswordLength ?? 0;
                }
            }
        }

        public IAdmTotpSecretKeyInfo GenerateSecretKey()
        {
            lock (authenticator.SyncRoot)
            {
                if (userEnrollmentOps == null)
                {
                    throw new InvalidOperationException();
                }

                EnsureNotEnrolled();

                var result = userEnrollmentOps.GenerateSecretKey();
                // Replaces any earlier secret, so only the latest generated key can be checked or
                // enrolled.
                lastSecretKey = result.SecretKey;
                return result;
            }
        }

        public bool PreCheckSecretKey(string oneTimePassword)
        {
            lock (authenticator.SyncRoot)
            {
                if (userEnrollmentOps == null)
                {
                    throw new InvalidOperationException();
                }

                if (lastSecretKey == null)
                {
                    throw new InvalidOperationException();
                }

                EnsureNotEnrolled();

                // Only tests the code against the pending secret. Neither failure recording nor
                // verification happens here.
                return userEnrollmentOps.PreCheckSecretKey(lastSecretKey, oneTimePassword);
            }
        }

        public void Enroll(string oneTimePassword)
        {
            lock (authenticator.SyncRoot)
            {
                if (userEnrollmentOps == null)
                {
                    throw new InvalidOperationException();
                }

                if (lastSecretKey == null)
                {
                    throw new InvalidOperationException();
                }

                // Errors inside this block, including an already-enrolled error, count as failed
                // sign-in attempts. The null checks above do not.
                try
                {
                    EnsureNotEnrolled();

                    userEnrollmentOps.EnrollTotp(application, lastSecretKey, oneTimePassword);

                    isVerified = true;
                }
                catch (Exception ex)
                {
                    authenticator.ProcessFailedSignInAttemptAction(ex);

                    throw;
                }
            }
        }

        public void Verify(string oneTimePassword)
        {
            lock (authenticator.SyncRoot)
            {
                if (userEnrollmentOps == null)
                {
                    throw new InvalidOperationException();
                }

                // Checks the code against an existing enrollment. A mismatch becomes an
                // ArgumentException that is recorded before being thrown.
                if (!userEnrollmentOps.VerifyOneTimePassword(application, oneTimePassword))
                {
                    var exception = new ArgumentException(Strings.ErrorPassedOneTimePasswordIsInvalid);
                    authenticator.ProcessFailedSignInAttemptAction(exception);

                    throw exception;
                }

                isVerified = true;
            }
        }

        /// <summary>
        /// Becomes true only after a successful Enroll or Verify. Nothing in this class resets it.
        /// </summary>
        internal bool IsVerified
        {
            get
            {
                return isVerified;
            }
        }

        /// <summary>
        /// Callers already hold SyncRoot, and IsEnrolled takes it again. The lock is re-entrant for
        /// the same thread, so this does not block. A null or false IsEnrolled passes.
        /// </summary>
        private void EnsureNotEnrolled()
        {
            if (IsEnrolled == true)
            {
                string appName = TotpApplicationNameHelper.GetApplicationName(application);
                throw new InvalidOperationException(
                    string.Format(CultureInfo.CurrentCulture,
                        AccessControlStrings.ErrorUserRegisteredForTotpTemplate,
                        appName));
            }
        }

        private readonly ADM_TOTPENROLLMENTAPPLICATION_ENUM application;
        private readonly IAdmTotpEnrollmentOps userEnrollmentOps;
        private readonly ExplicitCredAuthenticator authenticator;

        private string lastSecretKey;
        private bool isVerified;
    }
}
