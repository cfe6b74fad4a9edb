using System.Threading.Tasks;

using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Web.Common.Directory.Api;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Controllers;


namespace Daldalio.Adaxes.Web.Common.Directory.Controllers
{
    /// <summary>
    /// Provides access to information about Adaxes Web Components.
    /// </summary>
    [ApiController]
    [Route("api/adaxesServices")]
    public class AdaxesServicesController : MediatorApiController
    {
        /// <summary>
        /// Returns information about an Adaxes Web Component.
        /// </summary>
        [HttpGet("{id:guid}")]
        public Task<AdaxesServiceDto> GetAdaxesService(GetAdaxesServiceRequest request)
        {
            // The request is dispatched through MediatR to GetAdaxesServiceRequestHandler.
            return Mediator.Send(request);
        }
    }
}
