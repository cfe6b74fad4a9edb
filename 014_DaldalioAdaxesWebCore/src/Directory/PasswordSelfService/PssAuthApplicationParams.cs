/*
 * An immutable pair of an authenticator application and whether the user is enrolled in it. Both
 * values are set once in the constructor and exposed through read-only properties. The application
 * is accepted without a null check.
 */
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;

namespace Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService
{
    public class PssAuthApplicationParams
    {
        private readonly AuthApplication application;
        private readonly bool isEnrolled;

        public PssAuthApplicationParams(AuthApplication application, bool isEnrolled)
        {
            this.application = application;
            this.isEnrolled = isEnrolled;
        }

        public AuthApplication Application
        {
            get { return application; }
        }

        public bool IsEnrolled
        {
            get { return isEnrolled; }
        }
    }
}
