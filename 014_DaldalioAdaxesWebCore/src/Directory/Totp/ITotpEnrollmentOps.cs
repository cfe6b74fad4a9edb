using Daldalio.Adaxes.Interop.Adsi;


namespace Daldalio.Adaxes.Web.Core.Directory.Totp
{
    /// <summary>
    /// Provides methods to enroll a user in Adaxes TOTP applications.
    /// </summary>
    public interface ITotpEnrollmentOps
    {
        /// <summary>
        /// Generates randomized TOTP setup parameters for the client.
        /// </summary>
        /// <returns>
        /// Randomized setup parameters.
        /// </returns>
        TotpSetupParameters GenerateSetupParams();

        /// <summary>
        /// Gets an array of applications for which the user is enrolled.
        /// </summary>
        /// <returns>
        /// One or more <see cref="ADM_TOTPENROLLMENTAPPLICATION_ENUM"/> elements; if the user is disenrolled, empty array.
        /// </returns>
        ADM_TOTPENROLLMENTAPPLICATION_ENUM[] GetApplicationsUserEnrolledIn();

        /// <summary>
        /// Gets the time when the user has enrolled in the specified TOTP application.
        /// </summary>
        /// <returns>
        /// Activation time.
        /// </returns>
        System.DateTime GetActivationTime(ADM_TOTPENROLLMENTAPPLICATION_ENUM applicationArg);

        /// <summary>
        /// Performs verification of such enrollment parameters as
        /// the number of TOTP sessions and the user TOTP secret length.
        /// </summary>
        /// <param name="application">
        /// The application, for which enrollment parameters are validated against. 
        /// </param>
        /// <param name="oneTimePassword">
        /// The one-time password or TOTP to verify.
        /// </param>
        /// <returns>
        /// <c>true</c> if the user passed verification; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// <paramref name="application"/> is not a valid TOTP application.
        /// </exception>
        /// <exception cref="T:System.ArgumentException">
        /// <paramref name="oneTimePassword"/> is <see langword="null"/> or an empty string.
        /// </exception>
        bool VerifyOneTimePassword(ADM_TOTPENROLLMENTAPPLICATION_ENUM application, string oneTimePassword);

        /// <summary>
        /// Performs special length check for user-provided secret key.
        /// Returns <c>false</c> if the secret key is too short. In this case detailed
        /// information about validation result is logged, and the length check should
        /// be considered failed even if is <c>true</c>. Returns <c>true</c> when secret
        /// key requirements are not implemented or OTP is not five digits long.
        /// </summary>
        /// <remarks>
        /// Checking the OTP allows to give more accurate/relevant information in the log
        /// provided that the password is correct, that is, the user is the one indeed. 
        /// If the length requirements are not met, user receives a message indicating
        /// that provided information is incorrect.
        /// </remarks>
        /// <param name="secretKey">
        /// User-provided secret key that need be checked against the TOTP length requirements.
        /// </param>
        /// <param name="oneTimePassword">
        /// OTP that is used to decide whether detailed message should be logged.
        /// Passed as is by the client.
        /// </param>
        /// <returns>
        /// <c>true</c> if the pre-check was successful; otherwise, <c>false</c>.
        /// </returns>
        bool PreCheckSecretKey(string secretKey, string oneTimePassword);

        /// <summary>
        /// Enrolls the user in the one-time password application using the specified secret key.
        /// </summary>
        /// <param name="application">
        /// Application to enroll the user in.
        /// </param>
        /// <param name="secretKey">
        /// The secret key to use by the enrolled device. To generate random setup parameters,
        /// use <see cref="GenerateSetupParams()"/>.
        /// </param>
        /// <param name="oneTimePassword">
        /// A one-time password matching the <paramref name="secretKey"/>.
        /// </param>
        /// <exception cref="T:System.ArgumentNullException">
        /// <paramref name="secretKey"/> is <see langword="null"/> or an empty string. 
        /// -or-
        /// <paramref name="oneTimePassword"/> is <see langword="null"/> or an empty string.
        /// </exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// <paramref name="application"/> is not a valid TOTP application.
        /// </exception>
        System.Threading.Tasks.Task<Web.Core.OperationExecution.OperationResult> EnrollTotp(
            ADM_TOTPENROLLMENTAPPLICATION_ENUM application, string secretKey, string oneTimePassword);

        /// <summary>
        /// Disenrolls the user from OTP applications.
        /// </summary>
        /// <param name="applications">
        /// Array of applications to disenroll the user from.
        /// </param>
        /// <exception cref="T:System.ArgumentNullException">
        /// <paramref name="applications"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// <paramref name="applications"/> contains an invalid TOTP application.
        /// </exception>
        System.Threading.Tasks.Task<Web.Core.OperationExecution.OperationResult> DisenrollTotp(
            ADM_TOTPENROLLMENTAPPLICATION_ENUM[] applications);
    }
}
