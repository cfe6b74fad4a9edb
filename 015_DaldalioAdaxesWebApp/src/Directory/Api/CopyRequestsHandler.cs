/*
 * Resolves what a new directory object would copy from an existing one: group memberships, group
 * members or Microsoft 365 licenses. Each handler loads the existing object named in the request
 * and builds a destination from the new object's parent, type and pending property values. It then
 * asks the existing object which items apply to that destination. For memberships and members, the
 * returned GUIDs feed a single search across the whole directory, and the found objects are
 * projected with the requested Select fields. Licenses come back straight from the user object
 * with no search.
 */
using MediatR;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.App.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Api;

/// <summary>
/// Handles requests to copy something from the target object
/// to the object that is being created.
/// </summary>
[ServiceRegistration(typeof(IRequestHandler<GetGroupMembershipToCopyRequest, DirectoryGroupDto[]>))]
[ServiceRegistration(typeof(IRequestHandler<GetGroupMembersToCopyRequest, DirectoryObjectDto[]>))]
[ServiceRegistration(typeof(IRequestHandler<GetM365LicensesToCopyRequest, M365LicensesValueDto>))]
public class CopyRequestsHandler :
    AppDirectoryObjectRequestHandlerBase,
    IRequestHandler<GetGroupMembershipToCopyRequest, DirectoryGroupDto[]>,
    IRequestHandler<GetGroupMembersToCopyRequest, DirectoryObjectDto[]>,
    IRequestHandler<GetM365LicensesToCopyRequest, M365LicensesValueDto>
{
    /// <summary>
    /// Used only by the two group handlers to turn a list of GUIDs into projected DTOs.
    /// </summary>
    private readonly IDirectorySearcherFactory searcherFactory;

    /// <summary>
    /// Initializes a new instance of the <see cref="CopyRequestsHandler"/> class.
    /// </summary>
    /// <param name="context">An object containing the services used by this class.</param>
    /// <param name="searcherFactory">A service that handles creation of a directory searcher.</param>
    public CopyRequestsHandler(
        IDirectoryObjectRequestHandlerContext context,
        IDirectorySearcherFactory searcherFactory)
        : base(context)
    {
        this.searcherFactory = searcherFactory;
    }

    /// <inheritdoc/>
    public async Task<DirectoryGroupDto[]> Handle(GetGroupMembershipToCopyRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        var source = await GetDirectoryObjectAsync(request.DirectoryObject);
        var destination = await GetDestinationObject(request.To);
        // The destination goes in because the copyable set can depend on the new object's type,
        // location and pending values.
        var groupGuids = source.GetGroupMembershipToCopy(destination);
        // With no GUIDs there is nothing to search for, so an empty array is returned without
        // building a searcher.
        if (groupGuids.Length == 0)
        {
            return [];
        }

        var scopeDto = new EverywhereScopeDto
        {
            Criteria = Criteria
                .Create(groupGuids, format: "*")
                .ToDto(),
        };

        var createParams = BuildCreateDirectoryObjectParameters(request.Select);
        var searcher = this.searcherFactory.CreateSearcher(scopeDto, createParams, session: null, CreateSearcherOptions.OngoingSearcher);
        // Capacity is the GUID count, but the result can be shorter because any found object that
        // is not a group is dropped below.
        var result = new List<DirectoryGroupDto>(groupGuids.Length);

        using var iterator = searcher.Execute();
        // Pages are read until GetNextPageAsync returns null, so every match is collected whatever
        // the page size.
        for (var page = await iterator.GetNextPageAsync(); page is not null; page = await iterator.GetNextPageAsync())
        {
            foreach (var dto in page)
            {
                // The search matches objects by GUID only, so this type test is what keeps the
                // result to groups.
                if (dto is DirectoryGroupDto groupDto)
                {
                    result.Add(groupDto);
                }
            }
        }

        return result.ToArray();
    }

    /// <inheritdoc/>
    public async Task<DirectoryObjectDto[]> Handle(GetGroupMembersToCopyRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        var group = await GetDirectoryObjectAsync<IDirectoryGroup>(request.DirectoryObject);
        var destination = await GetDestinationObject(request.To);
        // Same flow as the membership handler, except the members may be of any object type, so no
        // filtering is done.
        var memberGuids = group.GetGroupMembersToCopy(destination);
        if (memberGuids.Length == 0)
        {
            return [];
        }

        var scopeDto = new EverywhereScopeDto
        {
            Criteria = Criteria
                .Create(memberGuids, format: "*")
                .ToDto(),
        };

        var createParams = BuildCreateDirectoryObjectParameters(request.Select);
        var searcher = this.searcherFactory.CreateSearcher(scopeDto, createParams, session: null, CreateSearcherOptions.OngoingSearcher);
        // GetAllAsync gathers every page at once, where the membership handler walks the pages
        // itself.
        var result = await searcher.Execute().GetAllAsync();
        return result;
    }

    /// <inheritdoc/>
    public async Task<M365LicensesValueDto> Handle(GetM365LicensesToCopyRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        var user = await GetDirectoryObjectAsync<IDirectoryUser>(request.DirectoryObject);
        var destination = await GetDestinationObject(request.To);
        return user.GetM365LicensesToCopy(destination);
    }

    /// <summary>
    /// Builds the destination object for the rule methods: an unbound child of the given type under
    /// CreateIn, with the request's pending property values applied when there are any.
    /// </summary>
    private async Task<IDirectoryObject> GetDestinationObject(NewDirectoryObjectInfoDto newObjInfo)
    {
        IDirectoryObject destination = await GetUnboundChildAsync(
            new ChildDirectoryObjectInfo(newObjInfo.CreateIn, newObjInfo.ObjectType));
        if (newObjInfo.Properties != null)
        {
            // Without this step the copy rules would see a bare object of the right type and place
            // but none of the values the user has entered.
            destination.PutModifications(newObjInfo.Properties);
        }
        return destination;
    }
}
