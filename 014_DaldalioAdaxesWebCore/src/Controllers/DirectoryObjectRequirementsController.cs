using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Api;
using Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements.Dto;

namespace Daldalio.Adaxes.Web.Core.Controllers
{
    /// <summary>
    /// Class-level [Authorize]: requirements are only returned to signed-in callers.
    /// </summary>
    [Authorize]
    [Route("api/directoryObjectRequirements")]
    [ApiController]
    public class DirectoryObjectRequirementsController : MediatorApiController
    {
        /// <summary>
        /// Returns a list of the Adaxes directory object requirements for a particular object type for the current host application.
        /// </summary>
        /// <remarks>
        /// The object requirements include the lists of allowed subclasses, all attributes, mandatory attributes and their syntaxes.
        /// </remarks>
        /// <param name="request">Details of the request.</param>
        /// <returns>The list of the Adaxes directory object requirements for a particular object type for the current host application: the lists of allowed subclasses, all attributes, mandatory attributes and their syntaxes.</returns>
        [HttpPost("get")]
        public Task<DirectoryObjectRequirementsDto> GetDirectoryObjectRequirements(GetDirectoryObjectRequirementsRequest request)
        {
            // The requirements are for the current host application, so the same type may differ
            // between applications.
            return Mediator.Send(request);
        }
    }
}
