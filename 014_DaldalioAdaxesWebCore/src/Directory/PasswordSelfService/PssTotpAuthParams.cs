using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService
{
    /// <summary>
    /// Information about available PSS TOTP authentication type.
    /// </summary>
    public class PssTotpAuthParams
    {
        /// <summary>
        /// The TOTP app configured for enrollment, and whether the user is already enrolled in it.
        /// </summary>
        private readonly ADM_TOTPENROLLMENTAPPLICATION_ENUM totpApplication;
        private readonly bool isEnrolled;

        /// <summary>
        /// Initializes a new instance of the <see cref="PssTotpAuthParams"/> class.
        /// </summary>
        /// <param name="totpApplication">The TOTP application.</param>
        /// <param name="isEnrolled">If true, the user has been enrolled with TOTP authentication.</param>
        public PssTotpAuthParams(ADM_TOTPENROLLMENTAPPLICATION_ENUM totpApplication, bool isEnrolled)
        {
            this.totpApplication = totpApplication;
            this.isEnrolled = isEnrolled;
        }

        /// <summary>
        /// The Time-based One-Time Password application.
        /// </summary>
        public ADM_TOTPENROLLMENTAPPLICATION_ENUM TotpApplication
        {
            get
            {
                return this.totpApplication;
            }
        }

        /// <summary>
        /// If true, the user has been enrolled with TOTP authentication.
        /// </summary>
        public bool IsEnrolled
        {
            get
            {
                return this.isEnrolled;
            }
        }
    }
}
