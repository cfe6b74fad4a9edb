using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
    /// <summary>
    /// Contains TOTP-specific authentication parameters.
    /// </summary>
    public class PssTotpAuthParams
    {
        ADM_TOTPENROLLMENTAPPLICATION_ENUM totpApplication;
        bool isEnrolled;


        /// <summary>
        /// Initializes a new instance of the <see cref="PssTotpAuthParams"/> class.
        /// </summary>
        /// <param name="totpApplication">
        /// A value that specifies the application type the user needs to install
        /// to configure or use TOTP-based authentication.
        /// </param>
        /// <param name="isEnrolled">
        /// A value indicating whether the user is enrolled for this method.
        /// </param>
        public PssTotpAuthParams(ADM_TOTPENROLLMENTAPPLICATION_ENUM totpApplication, bool isEnrolled)
        {
            // Neither value is validated; any enum value, including an undefined one, is stored as
            // given.
            this.totpApplication = totpApplication;
            this.isEnrolled = isEnrolled;
        }


        /// <summary>
        /// Gets a value that specifies the application type the user needs to install
        /// to configure or use TOTP-based authentication.
        /// </summary>
        public ADM_TOTPENROLLMENTAPPLICATION_ENUM TotpApplication
        {
            get { return this.totpApplication; }
        }

        /// <summary>
        /// Gets a value indicating whether the user is enrolled for this method.
        /// </summary>
        public bool IsEnrolled
        {
            get { return this.isEnrolled; }
        }
    }
}
