/*
 * Handles two MediatR requests on a group with rule-based membership. One asks the group to update
 * its members now, and the other reads the status of that update. Both resolve the request's
 * DirectoryObject key through the base lookup as an IDirectoryGroup and then make a single call on
 * it. The handler keeps no state of its own.
 */
using MediatR;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Group.Api;

[ServiceRegistration(typeof(IRequestHandler<UpdateRuleBasedMembersRequest>))]
[ServiceRegistration(typeof(IRequestHandler<GetUpdateRuleBasedMembersStatusRequest, UpdateRuleBasedMembersStatusDto>))]
public class RuleBasedMembersRequestHandler :
                                    AppDirectoryObjectRequestHandlerBase,
                                    IRequestHandler<UpdateRuleBasedMembersRequest>,
                                    IRequestHandler<GetUpdateRuleBasedMembersStatusRequest, UpdateRuleBasedMembersStatusDto>
{
    public RuleBasedMembersRequestHandler(IDirectoryObjectRequestHandlerContext context) : base(context) { }

    public async Task Handle(UpdateRuleBasedMembersRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        var group                                                                  = await GetDirectoryObjectAsync<IDirectoryGroup>(request.DirectoryObject);
        // The handler passes nothing back to the caller, so any outcome of the update must be read
        // later through the status request.
        group.UpdateMembershipNow();
    }

    public async Task<UpdateRuleBasedMembersStatusDto> Handle(GetUpdateRuleBasedMembersStatusRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        var group                                                                  = await GetDirectoryObjectAsync<IDirectoryGroup>(request.DirectoryObject);
        // The status DTO comes straight from the group object, with no mapping.
        return group.GetUpdateMembersStatus();
    }
}

/// <summary>
/// Carries only the target object key inherited from DirectoryObjectRequestBase, and expects no
/// response value.
/// </summary>
public class UpdateRuleBasedMembersRequest : DirectoryObjectRequestBase, IRequest
{
}
