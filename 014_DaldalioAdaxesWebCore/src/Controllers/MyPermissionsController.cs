/*
 * Controller that requires an authorized caller and serves GET api/my/permissions/allowedDomains
 * by sending an empty request through MediatR and returning the domain names it yields.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.AccessControl.Api;

namespace Daldalio.Adaxes.Web.Core.Controllers
{
    [Authorize]
    [ApiController]
    [Route("api/my/permissions")]
    public class MyPermissionsController : MediatorApiController
    {
        [HttpGet("allowedDomains")]
        public Task<string[]> GetAllowedDomains()
        {
            return Mediator.Send(new GetAllowedDomainsRequest());
        }
    }
}
