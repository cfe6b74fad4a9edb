/*
 * API controller that serves GET api/adaxesServices/{id}, where the guid constraint rejects ids
 * that are not GUIDs. It forwards the bound request to MediatR, whose handler resolves the
 * service.
 */
#region Using Directives

using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Api;

#endregion

namespace Daldalio.Adaxes.Web.Core.Controllers;

[ApiController]
[Route("api/adaxesServices")]
public class AdaxesServicesController : MediatorApiController
{
    [HttpGet("{id:guid}")]
    public Task<AdaxesServiceDto> GetAdaxesService([FromRoute] GetAdaxesServiceRequest request)
    {
        return Mediator.Send(request);
    }
}
