/*
 * Lets a client start an update of a group's rule-based membership and read the status of that
 * update. Both handlers load the group named by the request through the base class. The update
 * handler calls the group's update and returns nothing. The status handler returns the group's
 * status as is.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Group.Api
{
    /// <summary>
    /// Carries only the group key from the base request; no response value.
    /// </summary>
    public class UpdateRuleBasedMembersRequest : DirectoryObjectRequestBase, IRequest
    {
    }

    /// <summary>
    /// Also carries only the group key; answered with the group's update status.
    /// </summary>
    public class GetUpdateRuleBasedMembersStatusRequest : DirectoryObjectRequestBase, IRequest<UpdateRuleBasedMembersStatusDto>
    {
    }

    [ServiceRegistration(typeof(IRequestHandler<UpdateRuleBasedMembersRequest>))]
    [ServiceRegistration(typeof(IRequestHandler<GetUpdateRuleBasedMembersStatusRequest, UpdateRuleBasedMembersStatusDto>))]
    public class RuleBasedMembersRequestHandler : DirectoryObjectRequestHandlerBase,
        IRequestHandler<UpdateRuleBasedMembersRequest>, 
        IRequestHandler<GetUpdateRuleBasedMembersStatusRequest, UpdateRuleBasedMembersStatusDto>
    {
        public RuleBasedMembersRequestHandler(IDirectoryObjectRequestHandlerContext context) : base(context)
        {
        }

        public async Task Handle(
            UpdateRuleBasedMembersRequest request, 
            CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(request);
            var group = await GetDirectoryObjectAsync<IDirectoryGroup>(request.DirectoryObject);
            // Called synchronously; the handler completes when this call returns.
            group.UpdateMembershipNow();
        }
        
        public async Task<UpdateRuleBasedMembersStatusDto> Handle(
            GetUpdateRuleBasedMembersStatusRequest request, 
            CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(request);
            var group = await GetDirectoryObjectAsync<IDirectoryGroup>(request.DirectoryObject);
            // The status object is returned directly from the group, without mapping.
            return group.GetUpdateMembersStatus();
        }
    }
}
