/*
 * Returns the domains the caller may use by sending a data-free GetEmptyRequest<string[]> through
 * the mediator.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Controllers;

namespace Daldalio.Adaxes.Web.Configurator.Controllers
{
    [Route("api/permissions")]
    [Authorize]
    [ApiController]
    public class PermissionsController : MediatorApiController
    {
        
        [HttpGet("domains")]
        public Task<string[]> GetAllowedDomains()
        {
            // MediatR picks the handler by the closed request type, so the string[] type argument
            // alone selects which handler answers.
            return Mediator.Send(new GetEmptyRequest<string[]>());
        }
    }
}
