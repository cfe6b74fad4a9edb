/*
 * Carries one immutable flag that tells enrollment-session creation whether to skip the enrollment
 * policy.
 */
namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Controllers
{
	public class PssCreateEnrollmentSessionModel
	{
		private readonly bool skipEnrollmentPolicy;

		public PssCreateEnrollmentSessionModel(bool skipEnrollmentPolicy)
		{
			this.skipEnrollmentPolicy = skipEnrollmentPolicy;
		}

		public bool SkipEnrollmentPolicy
		{
			get
			{
				return skipEnrollmentPolicy;
			}
		}
	}
}
