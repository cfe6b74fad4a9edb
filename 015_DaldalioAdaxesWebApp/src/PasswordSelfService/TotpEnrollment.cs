/*
 * Holds an immutable pair describing a TOTP enrollment: the enrolled application and, optionally,
 * when it was activated.
 */
namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
	using System;

	using Daldalio.Adaxes.Interop.Adsi;

	public class TotpEnrollment
	{
		private readonly ADM_TOTPENROLLMENTAPPLICATION_ENUM applicationId;
		/// <summary>
		/// Null when no activation time is recorded.
		/// </summary>
		private readonly DateTime? activationTime;

		public TotpEnrollment(ADM_TOTPENROLLMENTAPPLICATION_ENUM applicationId, DateTime? activationTime)
		{
			this.applicationId = applicationId;
			this.activationTime = activationTime;
		}

		public ADM_TOTPENROLLMENTAPPLICATION_ENUM ApplicationId
		{
			get
			{
				return applicationId;
			}
		}

		public DateTime? ActivationTime
		{
			get
			{
				return activationTime;
			}
		}
	}
}
