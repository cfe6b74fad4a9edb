using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>
    /// Provides TOTP multifactor authentication operations for the user being authenticated.
    /// </summary>
    public interface IAuthenticationTotpOps
    {
        #region IAuthenticationTotpOps Members

        /// <summary>
        /// The application that is used for client's TOTP authentication.
        /// </summary>
        ADM_TOTPENROLLMENTAPPLICATION_ENUM Application { get; }

        /// <summary>
        /// Used to check if client is enrolled for multifactor authentication.
        /// True, if user is enrolled, false if not and null if it is unknown.
        /// </summary>
        bool? IsEnrolled { get; }

        /// <summary>
        /// User's one time password length.
        /// </summary>
        int OneTimePasswordLength { get; }

        /// <summary>
        /// Generates shared secret key that will be used by client for multifactor authentication.
        /// </summary>
        /// <returns>Shared secret key generated with information necessary for client to process.</returns>
        IAdmTotpSecretKeyInfo GenerateSecretKey();

        /// <summary>
        /// Checks password for pre-enroll.
        /// </summary>
        /// <param name="oneTimePassword">User's one time password.</param>
        /// <returns>True, if password is ok, otherwise false.</returns>
        bool PreCheckSecretKey(string oneTimePassword);

        /// <summary>
        /// Enrolls the client if he passes password verification.
        /// </summary>
        /// <param name="oneTimePassword">An one time password to verify.</param>
        void Enroll(string oneTimePassword);

        /// <summary>
        /// Checks user's password.
        /// </summary>
        /// <param name="oneTimePassword">User's one time password.</param>
        void Verify(string oneTimePassword);

        #endregion IAuthenticationTotpOps Members
    }
}
