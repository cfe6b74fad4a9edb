/*
 * Adapts a directory object to authenticator-app (TOTP) enrollment: it generates a secret key with
 * its barcode URL, lists enrolled apps with activation times, verifies or pre-checks one-time
 * passwords, and enrolls or disenrolls apps. Every public method first gets the enrollment
 * interface through GetAdmTopAsEnrollmentOpsSafe. Enrollment and disenrollment run through
 * ExecuteTaskSafe and return a Task of OperationResult, while the other calls are synchronous.
 * AuthApplication and ADM_TOTPENROLLMENTAPPLICATION_ENUM are converted by plain casts, which map
 * by underlying numeric value.
 */
namespace Daldalio.Adaxes.Web.Infrastructure.Directory.AuthApps
{
	using System;
	using System.Threading.Tasks;
	using Daldalio.Adaxes.Interop.Adsi;
	using Daldalio.Adaxes.Web.Core.Directory.AuthApps;
	using Daldalio.Adaxes.Web.Core.Directory.AuthApps.Dto;
	using Daldalio.Adaxes.Web.Core.OperationExecution;
	using Daldalio.Adaxes.Web.Core.Utils.DI;
	using Daldalio.Adaxes.Web.Infrastructure.Common;
	using Daldalio.Adaxes.Utils;


	[ServiceRegistration(typeof(IAuthApplicationsOps))]
	public class AuthApplicationsOps : BaseAdmTopAdapter<IAdmTop>, IAuthApplicationsOps
	{
		public AuthApplicationsOps(IAdmTop adaptee, AdmTopAdapterContext context) : base(adaptee, context)
		{
		}

		public AuthAppActivationParamsDto GenerateActivationParams()
		{
			var admTotpEnrollmentOps = GetAdmTopAsEnrollmentOpsSafe();
			var admTotpSecretKeyInfo = admTotpEnrollmentOps.GenerateSecretKey();

			return new AuthAppActivationParamsDto
			{
				BarcodeUrl = admTotpSecretKeyInfo.BarcodeUrl,
				Username = admTotpSecretKeyInfo.Username,
				SecretKey = admTotpSecretKeyInfo.SecretKey,
				CodeLength = admTotpEnrollmentOps.OneTimePasswordLength
			};
		}

		public AuthAppActivationDto[] GetActivatedApps()
		{
			var admTotpEnrollmentOps = GetAdmTopAsEnrollmentOpsSafe();
			var admApps = admTotpEnrollmentOps.GetApplicationsUserEnrolledIn();

			// With no enrolled apps, the shared empty array is returned and nothing is allocated.
			if (admApps.Length == 0) {
				return Array.Empty<AuthAppActivationDto>();
			}

			var results = new AuthAppActivationDto[admApps.Length];
			for (int i = 0; i < admApps.Length; i++) {
				results[i] = new AuthAppActivationDto
				{
					App = (AuthApplication)admApps[i],
					Date = admTotpEnrollmentOps.GetActivationTime(admApps[i])
				};
			}
			return results;
		}

		public bool VerifyOneTimePassword(AuthApplication application, string oneTimePassword)
		{
			return this.GetAdmTopAsEnrollmentOpsSafe().VerifyOneTimePassword((ADM_TOTPENROLLMENTAPPLICATION_ENUM)application, oneTimePassword);
		}

		public bool PreCheckSecretKey(string secretKey, string oneTimePassword)
		{
			// Null or empty arguments are rejected before the enrollment interface is reached.
			ExceptionHelper.ThrowIfNullOrEmpty(secretKey, "secretKey");
			ExceptionHelper.ThrowIfNullOrEmpty(oneTimePassword, "oneTimePassword");

			return this.GetAdmTopAsEnrollmentOpsSafe().PreCheckSecretKey(secretKey, oneTimePassword);
		}

		public Task<OperationResult> ActivateApplication(AuthApplication application, string secretKey, string oneTimePassword)
		{
			// The interface is fetched here, outside the lambda, so any exception from getting it
			// is thrown by this method directly rather than inside ExecuteTaskSafe.
			var admTotpEnrollmentOps = GetAdmTopAsEnrollmentOpsSafe();

			return this.ExecuteTaskSafe(() => admTotpEnrollmentOps.EnrollTotp((ADM_TOTPENROLLMENTAPPLICATION_ENUM)application, secretKey, oneTimePassword), "IAdmTotpEnrollmentOps.EnrollTotp");
		}

		public Task<OperationResult> DeactivateApps(AuthApplication[] applications)
		{
			var admTotpEnrollmentOps = GetAdmTopAsEnrollmentOpsSafe();
			// The cast array is built eagerly, so a null applications array throws
			// ArgumentNullException before any task exists.
			var admAps = Array.ConvertAll(applications, app => (ADM_TOTPENROLLMENTAPPLICATION_ENUM)app);

			return this.ExecuteTaskSafe(() => admTotpEnrollmentOps.DisenrollTotp(admAps), "IAdmTotpEnrollmentOps.DisenrollTotp");
		}

		/// <summary>
		/// Passes a ping of IAdmTotpEnrollmentOps as the check callback to GetAdapteeAs.
		/// </summary>
		private IAdmTotpEnrollmentOps GetAdmTopAsEnrollmentOpsSafe()
		{
			return GetAdapteeAs<IAdmTotpEnrollmentOps>(x => x.PingIAdmTotpEnrollmentOps());
		}
	}
}
