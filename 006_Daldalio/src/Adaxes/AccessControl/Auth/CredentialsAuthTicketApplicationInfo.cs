/*
 * Carries the application name for a credentials sign-in ticket, always reporting
 * AuthenticationType.Credentials, along with an optional TOTP enrollment application that may be
 * null.
 */
using Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    class CredentialsAuthTicketApplicationInfo : AuthTicketApplicationInfo
    {
        private readonly ADM_TOTPENROLLMENTAPPLICATION_ENUM? totpApp;

        public CredentialsAuthTicketApplicationInfo(string name, ADM_TOTPENROLLMENTAPPLICATION_ENUM? totpApp) : base(name)
        {
            this.totpApp = totpApp;
        }

        public override AuthenticationType AuthType => AuthenticationType.Credentials;

        public ADM_TOTPENROLLMENTAPPLICATION_ENUM? TotpApp => this.totpApp;
    }
}
