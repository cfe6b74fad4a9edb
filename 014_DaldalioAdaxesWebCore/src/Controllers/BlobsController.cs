using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Utils.Binary.Api;

namespace Daldalio.Adaxes.Web.Core.Controllers
{
    /// <summary>
    /// This controller includes all methods for working with binary data.
    /// </summary>
    [ApiController]
    [Route("api/blobs")]
    public class BlobsController : MediatorApiController
    {
        /// <summary>
        /// Identifies a route that returns binary data of a directory object identified by the "id" segment of the route.
        /// </summary>
        public const string GetBlobRouteName = "BlobsController.GetBlob";

        /// <summary>
        /// Identifies a route that exports a binary value.
        /// </summary>
        public const string ExportBlobRouteName = "BlobsController.ExportBlob";

        /// <summary>
        /// Gets the binary (blob) of the specified directory object.
        /// </summary>
        /// <param name="request">Details of the request including the ID of a blob and whether or not the file will be displayed inline.</param>
        [HttpGet("{id}", Name = GetBlobRouteName)]
        public async Task<IActionResult> GetBlob(GetBlobRequest request)
        {
            // The handler builds the file result; the headers below are added on the way out.
            var fileResult = await Mediator.Send(request);

            // AsInline picks the disposition, unless the handler's result names a download (it does
            // for markup), which makes it an attachment.
            Response.Headers.ContentDisposition = request.AsInline ? "inline" : "attachment";
            // nosniff makes browsers keep the declared content type instead of guessing one from
            // the bytes.
            Response.Headers.XContentTypeOptions = "nosniff";
            return fileResult;
        }

        /// <summary>
        /// Uploads a file to the server and obtains its temporary ID.
        /// </summary>
        /// <param name="request">Details of the request including the uploaded file stream.</param>
        /// <returns>The ID of the uploaded file.</returns>
        [HttpPost("upload")]
        [Authorize]
        [NoSignIsAllowed]
        public Task<string> Upload(UploadFileRequest request)
        {
            // Returns a temporary id, not the stored file; later requests refer to the upload by
            // that id.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Exports a binary file attribute by ID.
        /// </summary>
        /// <param name="request">Details of the request including the ID of a binary value for export and the ID of a session.</param>
        /// <returns>The ID of an exported value.</returns>
        [HttpPost("export", Name = ExportBlobRouteName)]
        [Authorize]
        public Task<string> Export([FromQuery]ExportBlobValueRequest request)
        {
            // The request is bound from the query string even though the verb is POST.
            return Mediator.Send(request);
        }
    }
}
