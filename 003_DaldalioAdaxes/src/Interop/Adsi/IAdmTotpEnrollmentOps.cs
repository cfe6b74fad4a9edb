using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents operations related to TOTP-enrollment.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	[Guid("737FB67A-13F9-42F8-9772-21B11D7BF4BB")]
	public interface IAdmTotpEnrollmentOps
	{
		/// <summary>
		/// Specifies length of time-based one-time-password to be generated 
		/// </summary>
		int OneTimePasswordLength { get; }

		/// <summary>
		/// Generates secret key for TOTP-enrollment.
		/// </summary>
		/// <returns>Information object containing new shared secret key and account metadata</returns>
		IAdmTotpSecretKeyInfo GenerateSecretKey();

		/// <summary>
		/// Returns the applications where user is enrolled now.
		/// </summary>
		/// <returns>The applications where user is enrolled now.</returns>
		ADM_TOTPENROLLMENTAPPLICATION_ENUM[] GetApplicationsUserEnrolledIn();

		/// <summary>
		/// Returns the most recent activation time for specific application
		/// </summary>
		/// <param name="applicationArg">An application to verify</param>
		/// <returns>The most recent activation time for specific application</returns>
		System.DateTime GetActivationTime(ADM_TOTPENROLLMENTAPPLICATION_ENUM applicationArg);

		/// <summary>
		/// Returns the most recent activation time for all applications where user is enrolled
		/// </summary>
		/// <returns>The most recent activation time for all applications where user is enrolled</returns>
		System.DateTime GetLastActivationTime();

		/// <summary>
		/// Verifies 2SV One-Time-Password.
		/// </summary>
		/// <param name="applicationArg">An application to verify</param>
		/// <param name="oneTimePasswordArg">One time password to verify</param>
		/// <returns>True if one-time password is valid, otherwise false.</returns>
		bool VerifyOneTimePassword(ADM_TOTPENROLLMENTAPPLICATION_ENUM applicationArg, string oneTimePasswordArg);

		/// <summary>
		/// Checks the secret key by validating the one-time password generated with it.
		/// </summary>
		/// <param name="secretKeyArg">The secret key used to verify one time password.</param>
		/// <param name="oneTimePasswordArg">One time password to verify.</param>
		/// <returns>True if one-time password is valid, otherwise false.</returns>
		bool PreCheckSecretKey(string secretKeyArg, string oneTimePasswordArg);

		/// <summary>
		/// Enrolls user with TOTP.
		/// </summary>
		/// <param name="applicationArg">An application to enroll</param>
		/// <param name="secretKeyArg">The secret key used to verify one time password.</param>
		/// <param name="oneTimePasswordArg">One time password to verify.</param>
		void EnrollTotp(ADM_TOTPENROLLMENTAPPLICATION_ENUM applicationArg, string secretKeyArg, string oneTimePasswordArg);

		/// <summary>
		/// Disenrolls user from TOTP.
		/// </summary>
		/// <param name="applicationsArg">Applications to disenroll</param>
		void DisenrollTotp(ADM_TOTPENROLLMENTAPPLICATION_ENUM[] applicationsArg);

		/// <summary>
		/// Has no summary and returns nothing. Like every member, it must keep its position in the
		/// dual interface's vtable.
		/// </summary>
		void PingIAdmTotpEnrollmentOps();
	}
}
