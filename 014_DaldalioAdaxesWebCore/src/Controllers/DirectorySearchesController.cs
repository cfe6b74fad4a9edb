/*
 * Routes directory searches, tree searches and browse sessions under api/directorySearches, and
 * every action requires an authenticated caller. Each action only forwards a request to
 * Mediator.Send. Searches and trees follow a create, read, delete cycle keyed by the Guid their
 * create call returns, and sessions are created, renewed and deleted in the same way.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Search.Api;
using Daldalio.Adaxes.Web.Core.Directory.Search.Api.Sessions;
using Daldalio.Adaxes.Web.Core.Directory.Search.Api.Tree;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

namespace Daldalio.Adaxes.Web.Core.Controllers;

[Authorize]
[Route("api/directorySearches")]
[ApiController]
public class DirectorySearchesController : MediatorApiController
{
    [HttpPost]
    public Task<Guid> CreateSearch(CreateDirectorySearchRequest request)
    {
        return Mediator.Send(request);
    }

    /// <summary>
    /// The guid route constraint means a non-Guid id never matches this route, so the action is not
    /// reached; each call asks for the next page of a search started by CreateSearch.
    /// </summary>
    [HttpGet("{id:guid}")]
    public Task<DirectoryObjectDto[]> GetNextPage(Guid id)
    {
        GetNextPageDirectorySearchRequest request = new(id);

        return Mediator.Send(request);
    }

    [HttpDelete("{id:guid}")]
    public Task DeleteSearch(Guid id)
    {
        DeleteDirectorySearchRequest request = new(id);

        return Mediator.Send(request);
    }

    [HttpPost("isObjectInScope")]
    public Task<bool> IsObjectInScope(IsObjectInSearchScopeRequest request)
    {
        // Rejects a null body before anything is sent to the mediator.
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        return Mediator.Send(request);
    }

    [HttpPost("trees")]
    public Task<Guid> CreateSearchTree(CreateDirectoryTreeRequest request)
    {
        return Mediator.Send(request);
    }

    /// <summary>
    /// FromRoute binds the request's properties from route values, so the id segment fills a
    /// property matching it by name.
    /// </summary>
    [HttpGet("trees/{id:guid}")]
    public Task<DirectoryTreeNodeDto[]> GetSearchTreeResult([FromRoute] GetDirectoryTreeRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpDelete("trees/{id:guid}")]
    public Task DeleteSearchTree([FromRoute] DeleteDirectoryTreeRequest request)
    {
        return Mediator.Send(request);
    }
    
    [Route("sessions")]
    [HttpPost]
    public Task<DirectorySearchSessionDto> CreateBrowseSession(CreateSearchSessionRequest request)
    {
        return Mediator.Send(request);
    }
    
    /// <summary>
    /// A HEAD response has no body, so renewal reports its outcome only through the status code.
    /// </summary>
    [Route("sessions/{id:guid}")]
    [HttpHead]
    public Task RenewBrowseSession([FromRoute] RenewSearchSessionRequest request)
    {
        return Mediator.Send(request);
    }

    [Route("sessions/{id:guid}")]
    [HttpDelete]
    public Task RenewBrowseSession([FromRoute] DeleteSearchSessionRequest request)
    {
        return Mediator.Send(request);
    }
}
