/*
 * Turns e-mail addressing on and off for a directory object using two verbs on one path. DELETE
 * binds its request from the query string and POST from the JSON body. Both forward the request to
 * Mediator.Send and return the OperationResult it produces.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Controllers;

[Authorize]
[ApiController]
[Route("api/directoryObjects/exchange/emailAddresses")]
[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
public class ExchangeEmailAddressesController : MediatorApiController
{
    [HttpDelete]
    public Task<OperationResult> MailDisable([FromQuery] DisableEmailAddressRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost]
    public Task<OperationResult> MailEnable([FromBody] EnableEmailAddressRequest request)
    {
        return Mediator.Send(request);
    }
}
