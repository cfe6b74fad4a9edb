/*
 * Enables or disables an account, depending on the request's NewStatus. The class is registered
 * twice, once for enable requests and once for disable requests. The permission check picks the
 * matching host-app setting. Execution writes a userAccountControl modification and then calls
 * SetInfoAsync.
 */
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using ADAM = Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations;

[ServiceRegistration(ComponentCloseType = typeof(ChangeAccountStatusOperation<EnableAccountRequest>))]
[ServiceRegistration(ComponentCloseType = typeof(ChangeAccountStatusOperation<DisableAccountRequest>))]
public class ChangeAccountStatusOperation<TRequest>(TRequest request) : DirectoryRequestOperation<TRequest>(request)
    where TRequest : OperationRequest, IEnableAccountRequest
{
    private const int AccountDisabled = (int) ADAM.ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE;

    protected override void EnsureOperationIsAllowed()
    {
        // True means enable, so the enable setting is checked; any other value falls through to
        // the disable check.
        if (Request.NewStatus)
        {
            EnsureOperationIsAllowed(Context.HostAppOperationsSettings.EnableAccount);
            return;
        }

        EnsureOperationIsAllowed(Context.HostAppOperationsSettings.DisableAccount);
    }

    protected override Task<OperationResult> ExecuteAsync(Common.IDirectoryObject obj)
    {
        // Enabling yields 0 and disabling yields the disable-flag value. The flag is also passed
        // as the modification's third argument.
        var newFlags = Request.NewStatus ? 0 : AccountDisabled;

        obj.PutModifications(
        [
            new("userAccountControl", newFlags, AccountDisabled),
        ]);

        // The task is returned without awaiting, so the operation's result is whatever
        // SetInfoAsync produces.
        return obj.SetInfoAsync();
    }
}
