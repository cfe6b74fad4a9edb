/*
 * Tells whether an MFA reset in Microsoft 365 applies, and lists the authentication apps in use.
 */
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;


namespace Daldalio.Adaxes.Web.Core.Directory.ResetMfa
{
    public interface IResetMfaQueries
    {
        bool IsMfaResetForM365Applicable();
        AuthApplication[] GetAdaxesUsedAuthApps();
    }
}
