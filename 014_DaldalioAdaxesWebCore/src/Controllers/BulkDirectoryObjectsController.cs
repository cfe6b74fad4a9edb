using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.Core.Controllers
{
    /// <summary>
    /// This controller includes bulk methods for working with directory objects.
    /// </summary>
    [Authorize]
    [Route("api/directoryObjects/bulk")]
    [ApiController]
    public class BulkDirectoryObjectsController : MediatorApiController
    {
        /// <summary>
        /// Gets the specified directory objects.
        /// </summary>
        /// <param name="request">Details of the request.</param>
        /// <returns>The information about the directory objects.</returns>
        [HttpPost("getObjects")]
        public Task<DirectoryObjectDto[]> GetObjects(GetDirectoryObjectsByKeyRequest request)
        {
            // Class-level [Authorize] covers every bulk action here.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Resolves the specified names to directory objects, each represented by a <see cref="ResolveDirectoryObjectNameResult"/> object.
        /// </summary>
        /// <param name="request">Details of the request.</param>
        /// <returns>
        /// An array of <see cref="ResolveDirectoryObjectNameResult"/> objects.
        /// </returns>
        [HttpPost("getObjectsByNames")]
        public Task<ResolveDirectoryObjectNameResult[]> GetObjectsByNames(GetDirectoryObjectsByNameRequest request)
        {
            // One result per requested name, each carrying its own resolution outcome.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Gets all the specified objects.
        /// </summary>
        /// <param name="request">Details of the request.</param>
        /// <returns>An array of directory objects.</returns>
        [HttpPost("getObjectsByRefs")]
        public Task<DirectoryObjectDto[]> GetObjectsFromRoots(GetDirectoryObjectsByRefsRequest request)
        {
            // Action name differs from its route "getObjectsByRefs"; link by route, not by method
            // name.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Gets the thumbnail photos of the specified directory objects.
        /// </summary>
        /// <param name="request">Details of the request.</param>
        /// <returns>An array of binary large object values.</returns>
        [HttpPost("getThumbnailPhotos")]
        public Task<byte[][]> GetThumbnailPhotos(GetDirectoryObjectThumbnailPhotosRequest request)
        {
            // One byte array per requested object, in an array of arrays.
            return Mediator.Send(request);
        }
    }
}
