/*
 * Drives Exchange mailbox operations for a directory object. Create, delete, convert and
 * move-request actions return an OperationResult, while storage info and database selection return
 * data. Each action forwards its request to Mediator.Send unchanged.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Controllers;

[Authorize]
[ApiController]
[Route("api/directoryObjects/exchange/mailbox")]
[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
public class ExchangeMailboxController : MediatorApiController
{
    [HttpPost]
    public Task<OperationResult> CreateMailbox(CreateMailboxRequest request)
    {
        return Mediator.Send(request);
    }

    /// <summary>
    /// [FromQuery] makes the delete request bind from the query string. The POST actions without an
    /// attribute take theirs from the body through ApiController inference.
    /// </summary>
    [HttpDelete]
    public Task<OperationResult> DeleteMailbox([FromQuery] DeleteMailboxRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost("convert")]
    public Task<OperationResult> ConvertMailbox(ConvertMailboxRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost("moveRequest")]
    public Task<OperationResult> MoveMailboxRequest(MoveMailboxRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpGet("storageInfo")]
    public Task<ExchangeMailboxStorages> GetStorages([FromQuery] GetStoragesRequest request)
    {
        return Mediator.Send(request);
    }

    /// <summary>
    /// Picking the next database is a POST even though it returns data, so its request is read from
    /// the body.
    /// </summary>
    [HttpPost("getNextDatabase")]
    public Task<MailboxDatabaseDto> GetNextMailboxDatabase(GetNextMailboxDatabaseRequest request)
    {
        return Mediator.Send(request);
    }

    /// <summary>
    /// This returns a plain Task, so a successful call answers with an empty body.
    /// </summary>
    [HttpPost("notifyDatabaseIsUsed")]
    public Task NotifyMailboxDatabaseIsUsed([FromBody] NotifyMailboxDatabaseIsUsedRequest request)
    {
        return Mediator.Send(request);
    }
}
