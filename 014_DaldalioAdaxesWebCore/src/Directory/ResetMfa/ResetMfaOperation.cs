/*
 * Runs a reset-MFA request against each directory object it is given. It first gates on the host
 * application's ResetMfa setting, then delegates to the object's IResetMfaOps implementation.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.ResetMfa;

using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.ResetMfa.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

[ServiceRegistration]
public class ResetMfaOperation : DirectoryRequestOperation<ResetMfaRequest>
{
    public ResetMfaOperation(ResetMfaRequest request) : base(request)
    {
    }

    protected override void EnsureOperationIsAllowed()
    {
        // The setting is handed to the base check; whether disallowed fails or throws depends on
        // that base method.
        EnsureOperationIsAllowed(Context.HostAppOperationsSettings.ResetMfa);
    }

    protected override Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
    {
        ArgumentNullException.ThrowIfNull(obj, nameof(obj));

        // Both request values go through unchanged, so a null app array reaches ResetMfaAsync as
        // null.
        return obj.As<IResetMfaOps>().ResetMfaAsync(Request.ResetInM365, Request.AppsInAdaxesToReset);
    }
}
