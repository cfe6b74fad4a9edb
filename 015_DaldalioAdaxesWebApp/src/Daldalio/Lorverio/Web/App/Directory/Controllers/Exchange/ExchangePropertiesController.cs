/*
 * Exposes reads and one update of Exchange properties for directory objects as HTTP endpoints
 * under api/directoryObjects/exchange/properties. No action has logic of its own: each passes its
 * bound request object to Mediator.Send, inherited from MediatorApiController, and returns that
 * task, so the work is done by whatever handles each request type. Reads are GETs bound from the
 * query string, the automapping check is a POST, and the update is a PATCH on the base route.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Lorverio.Web.App.Configuration;
using Daldalio.Lorverio.Web.App.Directory.Exchange.Api;
using Daldalio.Lorverio.Web.Core.Controllers;
using Daldalio.Lorverio.Web.Core.Directory.Exchange;
using Daldalio.Lorverio.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Lorverio.Web.Core.Directory.Exchange.Dto.Properties.AutoReply;
using Daldalio.Lorverio.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures;
using Daldalio.Lorverio.Web.Core.OperationExecution;
using static Daldalio.Lorverio.Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType;

namespace Daldalio.Lorverio.Web.App.Directory.Controllers.Exchange;

/// <summary>
/// Authorize covers every action, so unauthenticated calls are turned away before the mediator
/// runs; the restriction filter is given the statically imported Current value.
/// </summary>
[Authorize]
[ConfigurationTypeRestrictFilter(Current)]
[ApiController]
[Route("api/directoryObjects/exchange/properties")]
public class ExchangePropertiesController : MediatorApiController
{
    /// <summary>
    /// The same generic request type serves core, mailboxUsage, autoReply and calendarPermissions;
    /// only its type argument changes, and that argument also fixes the DTO wrapped in the result.
    /// </summary>
    [HttpGet("core")]
    public Task<ExchangePropertiesResultDto<ExchangePropertiesDto>> GetExchangeProperties(
        [FromQuery] GetExchangePropertiesRequest<ExchangePropertiesDto> request)
    {
        return Mediator.Send(request);
    }

    [HttpGet("mailboxUsage")]
    public Task<ExchangePropertiesResultDto<ExchangeMailboxUsageInfo>> GetUsageInfo(
        [FromQuery] GetExchangePropertiesRequest<ExchangeMailboxUsageInfo> request)
    {
        return Mediator.Send(request);
    }

    [HttpGet("autoReply")]
    public Task<ExchangePropertiesResultDto<ExchangeAutoReplyValueDto>> GetAutoReply(
        [FromQuery] GetExchangePropertiesRequest<ExchangeAutoReplyValueDto> request)
    {
        return Mediator.Send(request);
    }

    [HttpGet("calendarPermissions")]
    public Task<ExchangePropertiesResultDto<ExchangeCalendarPermissionDto[]>> GetCalendarPermissions(
        [FromQuery] GetExchangePropertiesRequest<ExchangeCalendarPermissionDto[]> request)
    {
        return Mediator.Send(request);
    }

    /// <summary>
    /// sendAs, fullAccess and mailboxMembers take their own request types instead of the generic
    /// one.
    /// </summary>
    [HttpGet("sendAs")]
    public Task<ExchangePropertiesResultDto<Models.Directory.DirectoryObjectReference.DirectoryObjectReferenceDto[]>>
        GetSendAs(
            [FromQuery] GetSendAsPropertyRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpGet("fullAccess")]
    public Task<ExchangePropertiesResultDto<ExchangeFullAccessPermissionsDto>> GetFullAccessTrustees(
        [FromQuery] GetFullAccessPropertyRequest request)
    {
        return Mediator.Send(request);
    }

    /// <summary>
    /// The parameter has no binding attribute, so ApiController binds this complex type from the
    /// request body.
    /// </summary>
    [HttpPost("fullAccess/canSetAutomapping")]
    public Task<ExchangeNoAutomappingReason?[]> CanSetAutomapping(CanSetAutomappingRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpGet("mailboxMembers")]
    public
        Task<ExchangePropertiesResultDto
            <Models.Directory.DirectoryObjectReference.DirectoryObjectReferenceDto[]>>
        GetMailboxMembers(
            [FromQuery] GetMailboxMembersPropertyRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpGet("mobileDevices")]
    public Task<ExchangePropertiesResultDto<ExchangeMobileDeviceDto[]>> GetMobileDevices(
        [FromQuery] GetExchangeMobileDevicesRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpGet("permissions")]
    public Task<ExchangePropertyPermission[]> GetPermissions([FromQuery] GetExchangePropertyPermissionsRequest request)
    {
        return Mediator.Send(request);
    }

    /// <summary>
    /// With no route template this PATCH maps to the base route itself, and it returns an
    /// OperationResult rather than a property DTO.
    /// </summary>
    [HttpPatch]
    public Task<OperationResult> SetExchangeProperties([FromBody] SetExchangePropertiesRequest request)
    {
        return Mediator.Send(request);
    }
}
