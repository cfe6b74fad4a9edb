/*
 * Forwards a multi-factor authentication reset to the IAdmResetMfa interface of the wrapped
 * IAdmTop object. It converts the web-layer application list to the interop enum and runs the call
 * inside the base class's ExecuteTaskSafe.
 */
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;
using Daldalio.Adaxes.Web.Core.Directory.ResetMfa;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory.ResetMfa
{
    [ServiceRegistration(typeof(IResetMfaOps))]
    public class ResetMfaOps : BaseAdmTopAdapter<IAdmResetMfa>, IResetMfaOps
    {
        public ResetMfaOps(IAdmTop adaptee, AdmTopAdapterContext context)
            : base(adaptee, context)
        {
        }

        public Task<OperationResult> ResetMfaAsync(bool resetInM365, AuthApplication[]? appsInAdaxesToReset)
        {
            ADM_TOTPENROLLMENTAPPLICATION_ENUM[]? admApps = null;
            // A null list and an empty list both leave admApps null, and each AuthApplication is
            // cast by numeric value to the interop enum.
            if (appsInAdaxesToReset != null && appsInAdaxesToReset.Length > 0)
            {
                admApps = Array.ConvertAll(
                    appsInAdaxesToReset,
                    app => (ADM_TOTPENROLLMENTAPPLICATION_ENUM)app);
            }

            return ExecuteTaskSafe(
                () =>
                {
                    // The adaptee takes the application list first and the resetInM365 flag
                    // second, the reverse of this method's parameters.
                    this.Adaptee.ResetMfa(admApps, resetInM365);
                },
                $"{nameof(IAdmResetMfa)}.{nameof(IAdmResetMfa.ResetMfa)}");
        }
    }
}
