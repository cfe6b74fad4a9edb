/*
 * Exposes the lifecycle of an edit-values session over HTTP: create it, apply or reset property
 * values, initialize M365 account properties, upload a file, patch, prolong and delete it. No
 * action does work of its own. Each hands the model-bound request object to Mediator.Send from
 * MediatorApiController and returns the task that call yields, so validation and session state are
 * handled by whatever handles each request type.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Directory.EditValues;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.EditValues.Api;
using Daldalio.Adaxes.Web.Core.Directory.EditValues.Dto;

namespace Daldalio.Adaxes.Web.App.Controllers;

[Authorize]
[Route("api/directoryObjects/editValuesSessions")]
[ApiController]
[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
public class EditDirectoryValuesSessionsController : MediatorApiController
{
    [HttpPost]
    public Task<EditDirectoryValuesSessionDto> CreateSession(CreateEditDirectoryValuesSessionRequest request)
    {
        return Mediator.Send(request);
    }

    /// <summary>
    /// This action and the three after it are the only ones that pass the request's
    /// CancellationToken on, so an aborted HTTP call can reach the handler; create, patch, prolong
    /// and delete send without it.
    /// </summary>
    [HttpPost("{id}/setValues")]
    public Task<SetPropertyValuesResultDto> SetValues(SetPropertyValuesRequest request, CancellationToken cancellationToken)
    {
        return Mediator.Send(request, cancellationToken);
    }

    /// <summary>
    /// This shares the name SetValues with the previous action and is told apart by its request
    /// type in C#. Over HTTP, the distinct route template is what separates the two.
    /// </summary>
    [HttpPost("{id}/initM365AccountProperties")]
    public Task<SetPropertyValuesResultDto> SetValues(InitM365AccountPropertiesRequest request, CancellationToken cancellationToken)
    {
        return Mediator.Send(request, cancellationToken);
    }

    [HttpPost("{id}/resetModifications")]
    public Task<SetPropertyValuesResultDto> ResetModifications(ResetPropertyModificationsRequest request, CancellationToken cancellationToken)
    {
        return Mediator.Send(request, cancellationToken);
    }

    [HttpPost("{id}/uploadFile")]
    [NoSignIsAllowed]
    public Task<string> UploadFile(UploadFileRequest request, CancellationToken cancellationToken)
    {
        return Mediator.Send(request, cancellationToken);
    }

    [HttpPatch("{id}")]
    public Task<EditDirectoryValuesSessionDto> UpdateSession(UpdateEditDirectoryValuesSessionRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost("{id}/prolong")]
    public Task<ProlongEditDirectoryValuesSessionResultDto> ProlongSession(ProlongEditDirectoryValuesSessionRequest request)
    {
        return Mediator.Send(request);
    }

    /// <summary>
    /// This handles DELETE on the session id and returns a Task with no result, so a completed call
    /// answers with an empty body.
    /// </summary>
    [HttpDelete("{id}")]
    public Task CreateSession(DeleteEditDirectoryValuesSessionRequest request)
    {
        return Mediator.Send(request);
    }
}
