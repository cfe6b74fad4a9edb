/*
 * Resets multi-factor authentication in one call, optionally in Microsoft 365 and for a chosen set
 * of authentication apps.
 */
using System.Threading.Tasks;

using Daldalio.Adaxes.Web.Core.Directory.AuthApps;
using Daldalio.Adaxes.Web.Core.OperationExecution;


namespace Daldalio.Adaxes.Web.Core.Directory.ResetMfa
{
    public interface IResetMfaOps
    {
        Task<OperationResult> ResetMfaAsync(bool resetInM365, AuthApplication[] appsInAdaxesToReset);
    }
}
