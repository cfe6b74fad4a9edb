/*
 * Handles three MediatR requests on group membership: adding a member, removing one, and listing
 * members. Add and remove first check a configuration restriction, then resolve the group and
 * member keys into directory objects. They wrap the pair in a member operation, hand it to the
 * shared operation executor and return its OperationResult. Listing builds a group-members search
 * scope and runs a searcher from the injected factory. Directory not-found errors in listing and
 * in member lookup are rethrown as ItemNotFoundException.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.App.Directory.Operations;
using Daldalio.Adaxes.Web.App.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Group.Api;

[ServiceRegistration(typeof(IRequestHandler<AddGroupMemberRequest, OperationResult>))]
[ServiceRegistration(typeof(IRequestHandler<RemoveGroupMemberRequest, OperationResult>))]
[ServiceRegistration(typeof(IRequestHandler<GetGroupMembersRequest, DirectoryObjectDto[]>))]
public class GroupMembersRequestsHandler :
                                    AppDirectoryObjectRequestHandlerBase,
                                    IRequestHandler<AddGroupMemberRequest, OperationResult>,
                                    IRequestHandler<RemoveGroupMemberRequest, OperationResult>,
                                    IRequestHandler<GetGroupMembersRequest, DirectoryObjectDto[]>
{
    /// <summary>
    /// Only the member-listing handler uses this factory, to build searchers over a group-members
    /// scope.
    /// </summary>
    private readonly IDirectorySearcherFactory                                     searcherFactory;
    public GroupMembersRequestsHandler(IDirectoryObjectRequestHandlerContext context, IDirectorySearcherFactory searcherFactory) : base(context)
    {
        this.searcherFactory                                                       = searcherFactory;
    }

    /// <summary>
    /// The group is resolved before the new member, and both go through the base lookup, so a
    /// missing object fails there before any operation is built.
    /// </summary>
    public async Task<OperationResult> Handle(AddGroupMemberRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        // Checked before any directory read, so a request the configuration forbids fails without
        // touching the directory.
        EnsureOperationIsAllowed(ConfigurationRestrictor.AddMember);
        var group                                                                  = await GetDirectoryObjectAsync(request.Group);
        var member                                                                 = await GetDirectoryObjectAsync(request.NewMember);
        var operation                                                              = new AddMemberOperation(group, member);
        // The executor's result is returned unchanged, with no error mapping added here.
        var result                                                                 = await Context.OperationExecutor.ExecuteOperationAsync(operation);
        return result;
    }

    public async Task<OperationResult> Handle(RemoveGroupMemberRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        EnsureOperationIsAllowed(ConfigurationRestrictor.RemoveMember);
        var group                                                                  = await GetDirectoryObjectAsync(request.Group);
        // Unlike adding, the member is resolved through GetMemberAsync, so a
        // foreignSecurityPrincipal entry is replaced by the object its SID points to before
        // removal.
        var member                                                                 = await GetMemberAsync(request.Member);
        var operation                                                              = new RemoveMemberOperation(group, member);
        var result                                                                 = await Context.OperationExecutor.ExecuteOperationAsync(operation);
        return result;
    }

    public async Task<DirectoryObjectDto[]> Handle(GetGroupMembersRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        // IncludeIndirect is inverted: IncludeIndirect = false gives DirectMembersOnly = true, so
        // by default only direct members are searched.
        var searchScope                                                            = new GroupMembersScopeDto
        {
            Group                                                                  = request.Group,
            DirectMembersOnly                                                      = !request.IncludeIndirect,
        };
        // The requested properties and thumbnail option become object-creation parameters that are
        // passed to the searcher.
        var createDoParameters                                                     = BuildCreateDirectoryObjectParameters(new DirectoryObjectFetchParametersClientData
        {
            Properties                                                             = request.Properties,
            ThumbnailPhoto                                                         = request.ThumbnailPhoto,
        });
        try
        {
            var searcher                                                           = searcherFactory.CreateSearcher(searchScope, createDoParameters);
            // A positive SizeLimit caps the search. Zero or a negative value leaves the limit
            // unset and sets a page size instead, e.g. SizeLimit = 0 gives PageSize = 500.
            if(request.SizeLimit > 0)
                searcher.SizeLimit                                                 = request.SizeLimit;
            else
                searcher.PageSize                                                  = 500;
            // The iterator is disposed when the method returns, after GetAllAsync has gathered the
            // results into the returned array.
            using var iterator                                                     = searcher.Execute();
            var results                                                            = await iterator.GetAllAsync();
            return results;
        }
        catch(DirectoryObjectNotFoundException ex)
        {
            // Not-found errors raised while building or running the search become
            // ItemNotFoundException with the same message.
            throw new ItemNotFoundException(ex.Message);
        }
    }

    /// <summary>
    /// Resolves a member key for removal. A foreignSecurityPrincipal entry is replaced by the
    /// object named by its objectSid, and any other object is returned only if its class is
    /// readable under the configuration.
    /// </summary>
    private async Task<IDirectoryObject> GetMemberAsync(DirectoryObjectKey key)
    {
        try
        {
            var member                                                             = await Context.DirectoryObjectProvider.GetObjectAsync(key);
            if(string.Equals(member.Class, "foreignSecurityPrincipal", StringComparison.OrdinalIgnoreCase))
            {
                // The SID string is parsed into a key and resolved through the base lookup, so the
                // readability check below is not applied here to the resolved object.
                var sid                                                            = await member.GetPropertyValueAsync<string>("objectSid");
                var realMember                                                     = await GetDirectoryObjectAsync(DirectoryObjectKey.Parse(sid));
                return realMember;
            }
            // An unreadable class is reported as not found, so a hidden object cannot be told
            // apart from a missing one.
            if(!ConfigurationRestrictor.IsObjectTypeReadable(member.Class))
                throw new DirectoryObjectNotFoundException();
            return member;
        }
        catch(DirectoryObjectNotFoundException ex)
        {
            // Any DirectoryObjectNotFoundException raised inside the try, whether from a lookup or
            // from the readability check, surfaces as ItemNotFoundException.
            throw new ItemNotFoundException(ex.Message);
        }
    }
}

/// <summary>
/// Request body for removing a member. Both keys carry Required for data-annotation validation.
/// </summary>
public class RemoveGroupMemberRequest : IRequest<OperationResult>
{
    [Required]
    public DirectoryObjectKey Group { get; set; }

    [Required]
    public DirectoryObjectKey Member { get; set; }
}
