/*
 * Creates and deletes REST API authentication sessions by forwarding requests to the inherited
 * Mediator, and neither action carries an Authorize attribute.
 */
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.AccessControl.Api;
using Daldalio.Adaxes.Web.App.AccessControl.Dto;
using Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api;
using Daldalio.Adaxes.Web.Core.Controllers;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.App.Controllers
{
    [Route("api/authSessions")]
    [ApiController]
    public class AuthSessionsRestApiController : MediatorApiController
    {
        [HttpPost("create")]
        public Task<RestApiAuthSessionDto> CreateSession(RestApiCreateAuthSessionRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            return Mediator.Send(request);
        }

        [HttpDelete]
        public Task DeleteSession([FromQuery] string id)
        {
            // The id bound from the query string is wrapped without any check in this controller,
            // unlike CreateSession's request.
            var request = new AuthSessionDeleteRequest
            {
                Id = id
            };

            return Mediator.Send(request);
        }
    }
}
