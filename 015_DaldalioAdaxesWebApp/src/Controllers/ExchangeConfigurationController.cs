/*
 * Answers queries for Exchange configuration objects: mailbox databases, expansion servers, UM
 * dial plans and mailbox policies, sharing, role assignment, retention, address book, OWA, mobile
 * device and ActiveSync policies, and server versions. Most endpoints follow one of two shapes. A
 * POST to a .../query path reads its request from the body and returns a collection, and a GET to
 * .../{id} builds its request object from the route. Every action only forwards the request to
 * Mediator.Send and returns the handler's result unchanged.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.App.Controllers;

/// <summary>
/// These attributes apply to every action. Callers must be authenticated, the configuration-type
/// filter runs with WebInterface, and ApiController makes an invalid model state answer 400 before
/// Mediator.Send is reached.
/// </summary>
[Authorize]
[ApiController]
[Route("api/exchangeConfiguration")]
[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
public class ExchangeConfigurationController : MediatorApiController
{
    /// <summary>
    /// [FromRoute] binds the request object's properties from route values, so a matching property
    /// receives the {id} segment. For example, GET mailboxDatabases/abc yields a request whose id
    /// is abc.
    /// </summary>
    [HttpGet("mailboxDatabases/{id}")]
    public Task<MailboxDatabaseDto> GetMailboxDatabase([FromRoute] GetMailboxDatabaseRequest request)
    {
        return Mediator.Send(request);
    }

    /// <summary>
    /// Queries use POST so their criteria travel in the body. The literal query segment does not
    /// clash with the {id} route because the verbs differ. This action returns an IList where the
    /// others return arrays; both serialize as JSON arrays.
    /// </summary>
    [HttpPost("mailboxDatabases/query")]
    public Task<IList<MailboxDatabaseDto>> GetMailboxDatabases(GetMailboxDatabasesRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost("expansionServers/query")]
    public Task<ExchangeConfigurationObjectDto[]> GetExpansionServers(GetExpansionServersRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpGet("expansionServers/{id}")]
    public Task<ExchangeConfigurationObjectDto> GetExpansionServer([FromRoute] GetExpansionServerRequest request)
    {
        return Mediator.Send(request);
    }

    /// <summary>
    /// Dial plans, like the UM mailbox policies in the next action, have only a query endpoint and
    /// no lookup by id.
    /// </summary>
    [HttpPost("umDialPlans/query")]
    public Task<ExchangeConfigurationObjectDto[]> GetUmDialPlans(GetUmDialPlansRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost("umPolicies/query")]
    public Task<ExchangeConfigurationObjectDto[]> GetUmMailboxPolicies(GetUmMailboxPoliciesRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost("sharingPolicies/query")]
    public Task<ExchangeConfigurationObjectDto[]> GetSharingPolicies(GetSharingPoliciesRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpGet("sharingPolicies/{id}")]
    public Task<ExchangeConfigurationObjectDto> GetSharingPolicy([FromRoute] GetSharingPolicyRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost("roleAssignmentPolicies/query")]
    public Task<ExchangeConfigurationObjectDto[]> GetRoleAssignmentPolicies(GetRoleAssignmentPoliciesRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpGet("roleAssignmentPolicies/{id}")]
    public Task<ExchangeConfigurationObjectDto> GetRoleAssignmentPolicy([FromRoute] GetRoleAssignmentPolicyRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost("retentionPolicies/query")]
    public Task<ExchangeConfigurationObjectDto[]> GetRetentionPolicies(GetRetentionPoliciesRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpGet("retentionPolicies/{id}")]
    public Task<ExchangeConfigurationObjectDto> GetRetentionPolicy([FromRoute] GetRetentionPolicyRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost("addressBookPolicies/query")]
    public Task<ExchangeConfigurationObjectDto[]> GetAddressBookPolicies(GetAddressBookPoliciesRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpGet("addressBookPolicies/{id}")]
    public Task<ExchangeConfigurationObjectDto> GetAddressBookPolicy([FromRoute] GetAddressBookPolicyRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost("owaMailboxPolicies/query")]
    public Task<ExchangeConfigurationObjectDto[]> GetOwaMailboxPolicies(GetOwaMailboxPoliciesRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpGet("owaMailboxPolicies/{id}")]
    public Task<ExchangeConfigurationObjectDto> GetOwaMailboxPolicy([FromRoute] GetOwaMailboxPolicyRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost("mobileDevicesPolicies/query")]
    public Task<ExchangeConfigurationObjectDto[]> GetMobileDevicesPolicies(GetMobileDevicesPoliciesRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpGet("mobileDevicesPolicies/{id}")]
    public Task<ExchangeConfigurationObjectDto> GetMobileDevicesPolicy([FromRoute] GetMobileDevicesPolicyRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost("activeSyncPolicies/query")]
    public Task<ExchangeConfigurationObjectDto[]> GetActiveSyncPolicies(GetActiveSyncPoliciesRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpGet("activeSyncPolicies/{id}")]
    public Task<ExchangeConfigurationObjectDto> GetActiveSyncPolicy([FromRoute] GetActiveSyncPolicyRequest request)
    {
        return Mediator.Send(request);
    }

    /// <summary>
    /// Unlike the other query paths, this one is a GET, and it returns ExchangeVersion values
    /// rather than configuration object DTOs.
    /// </summary>
    [HttpGet("serverVersions/query")]
    public Task<ExchangeVersion[]> GetExchangeServerVersions([FromRoute] GetExchangeServerVersionsRequest request)
    {
        return Mediator.Send(request);
    }
}
