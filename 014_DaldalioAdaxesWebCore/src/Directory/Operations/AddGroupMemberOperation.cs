/*
 * Adds a directory object to a group. The permission check uses the host app's add-member setting.
 * ExecuteAsync resolves the new member from the request, casts the target object to a group, and
 * returns the result of the group's add-member call.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Group.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations;

[ServiceRegistration]
public class AddGroupMemberOperation(AddGroupMemberRequest request) : DirectoryRequestOperation<AddGroupMemberRequest>(request)
{
    protected override void EnsureOperationIsAllowed() =>
        EnsureOperationIsAllowed(Context.HostAppOperationsSettings.AddMember);

    protected override async Task<OperationResult> ExecuteAsync(Common.IDirectoryObject obj)
    {
        ArgumentNullException.ThrowIfNull(obj);
        var newMember = await GetDirectoryObjectAsync<Common.IDirectoryObject>(Request.NewMember);
        // The new member is resolved before this cast, so if the member lookup fails, that failure
        // surfaces before any not-a-group error. The template builds the message used when the
        // target is not a group.
        var group = obj.As<IDirectoryGroup>(Strings.ErrorSpecificDirectoryObjectIsNotGroupTemplate);
        return await group.AddMemberAsync(newMember);
    }
}
