/*
 * Defines the requests for adding, removing and listing group members, and one MediatR handler for
 * all three. Add and remove go through the operation executor with the matching operation type.
 * Each of these two names the group as the object it acts on. Listing builds a group-members
 * search scope and property fetch parameters from the request and runs a directory search that
 * collects every result. A missing group is reported as ItemNotFoundException.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Operations;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Group.Api
{
    public class AddGroupMemberRequest : OperationRequest, IDirectoryObjectOperationRequest
    {
        [Required]
        public DirectoryObjectKey Group { get; set; }

        [Required]
        public DirectoryObjectKey NewMember { get; set; }

        /// <summary>
        /// The group, not the new member, is the object the operation is executed against.
        /// </summary>
        public DirectoryObjectKey GetOperationObject() => Group;
    }

    public class GetGroupMembersRequest : IRequest<DirectoryObjectDto[]>
    {
        [Required]
        public DirectoryObjectKey Group { get; set; }

        /// <summary>
        /// False lists only direct members; it is mapped to DirectMembersOnly by negation.
        /// </summary>
        public bool IncludeIndirect { get; set; } = false;

        public CommaSeparatedStringCollection Properties { get; set; }

        /// <summary>
        /// Whether thumbnail photos are fetched with the member properties.
        /// </summary>
        public bool ThumbnailPhoto { get; set; } = false;

        /// <summary>
        /// Values of zero or less leave the search without a size limit.
        /// </summary>
        public int SizeLimit { get; set; } = -1;
    }

    public class RemoveGroupMemberRequest : OperationRequest, IDirectoryObjectOperationRequest
    {
        [Required]
        public DirectoryObjectKey Group { get; set; }

        [Required]
        public DirectoryObjectKey Member{ get; set; }

        public DirectoryObjectKey GetOperationObject() => Group;
    }

    /// <summary>
    /// Registered under all three handler interfaces so each request type resolves to this class.
    /// </summary>
    [ServiceRegistration(typeof(IRequestHandler<AddGroupMemberRequest, OperationResult>))]
    [ServiceRegistration(typeof(IRequestHandler<RemoveGroupMemberRequest, OperationResult>))]
    [ServiceRegistration(typeof(IRequestHandler<GetGroupMembersRequest, DirectoryObjectDto[]>))]
    public class GroupMembersRequestsHandler : DirectoryObjectRequestHandlerBase, 
        IRequestHandler<AddGroupMemberRequest, OperationResult>, 
        IRequestHandler<RemoveGroupMemberRequest, OperationResult>,
        IRequestHandler<GetGroupMembersRequest, DirectoryObjectDto[]>
    {
        private readonly IDirectorySearcherFactory searcherFactory;

        public GroupMembersRequestsHandler(IDirectoryObjectRequestHandlerContext context, IDirectorySearcherFactory searcherFactory)
            : base(context)
        {
            this.searcherFactory = searcherFactory;
        }

        public Task<OperationResult> Handle(AddGroupMemberRequest request, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(request);
            return Context.OperationExecutor.ExecuteOperationAsync<AddGroupMemberRequest, AddGroupMemberOperation>(request);
        }

        public async Task<OperationResult> Handle(RemoveGroupMemberRequest request, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(request);
            return await Context.OperationExecutor.ExecuteOperationAsync<RemoveGroupMemberRequest, RemoveGroupMemberOperation>(request);
        }

        public async Task<DirectoryObjectDto[]> Handle(GetGroupMembersRequest request, CancellationToken cancellationToken)
        {
            ArgumentNullException.ThrowIfNull(request);
            // IncludeIndirect false gives DirectMembersOnly true, so nested group members are left
            // out by default.
            var scopeDto = new GroupMembersScopeDto
            {
                Group = request.Group,
                DirectMembersOnly = !request.IncludeIndirect
            };
            // Property selection and photo flag go through the base class's fetch-parameter
            // builder.
            var parameters = BuildCreateDirectoryObjectParameters(new DirectoryObjectFetchParametersClientData
            {
                Properties = request.Properties,
                ThumbnailPhoto = request.ThumbnailPhoto
            });
            try
            {
                var searcher = searcherFactory.CreateSearcher(scopeDto, parameters);
                // SizeLimit 50 caps the search at 50 members; the default -1 sets no cap and
                // instead pages the search 500 at a time.
                if(request.SizeLimit > 0)
                    searcher.SizeLimit = request.SizeLimit;
                else
                    searcher.PageSize = 500;
                // The iterator is disposed after GetAllAsync has gathered all results.
                using var iterator = searcher.Execute();
                return await iterator.GetAllAsync();
            }
            catch (DirectoryObjectNotFoundException e)
            {
                // A missing group or object becomes the API's not-found error, keeping the
                // original message.
                throw new ItemNotFoundException(e.Message);
            }
        }
    }
}
