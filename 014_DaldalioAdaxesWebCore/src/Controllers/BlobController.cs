/*
 * Web API endpoints that store uploaded binary content and serve it back by blob id. Uploads save
 * every part of a multipart request and return the ids in part order; downloads load the bytes,
 * detect the MIME type from the content itself, and set response headers from that type. All three
 * injected services are required and checked for null.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Mime;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;

namespace Daldalio.Adaxes.Web.Core.Controllers
{
    [RoutePrefix("api/blob")]
    public class BlobController : ApiController
    {
        private const int MaxDelay = 1000;

        private readonly IBlobStorage blobStorage = null;
        private readonly IMimeParser mimeParser = null;
        private readonly IDelayer delayer;

        public BlobController(IBlobStorage blobStorage, IMimeParser mimeParser, IDelayer delayer)
        {
            ExceptionHelper.ThrowIfNull(blobStorage, nameof(blobStorage));
            ExceptionHelper.ThrowIfNull(mimeParser, nameof(mimeParser));
            ExceptionHelper.ThrowIfNull(delayer, nameof(delayer));

            this.blobStorage = blobStorage;
            this.mimeParser = mimeParser;
            this.delayer = delayer;
        }

        [HttpGet, Route("{fileName}")]
        public async Task<HttpResponseMessage> GetBlob(string fileName, string blobId, bool asInline)
        {
            // Each download first awaits the delayer, with MaxDelay as its bound, before any
            // storage access.
            await this.delayer.RandomDelay(MaxDelay);

            try
            {
                var content = this.blobStorage.LoadBlob(blobId);
                var mime = this.mimeParser.Detect(content);
                var mimeString = MimeTypes.ConvertToString(mime);
                // A type whose string contains "html" or "xml" in any case counts as markup; for
                // example text/html is sent as attachment even when asInline is true, while
                // image/png with asInline true is sent inline.
                var isMarkup = mimeString.IndexOf("html", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    mimeString.IndexOf("xml", StringComparison.OrdinalIgnoreCase) >= 0;
                var response = this.Request.CreateResponse(HttpStatusCode.OK);
                response.Headers.Add("X-Content-Type-Options", "nosniff");

                response.Content = new StreamContent(new MemoryStream(content));
                response.Content.Headers.ContentType = new MediaTypeHeaderValue(MimeTypes.ConvertToString(mime));

                response.Content.Headers.ContentDisposition =
                    new ContentDispositionHeaderValue(asInline && !isMarkup ? "inline" : "attachment");
                // The name is percent-encoded, so "a b.txt" is sent as "a%20b.txt".
                response.Content.Headers.ContentDisposition.FileName = Uri.EscapeDataString(fileName);

                return response;
            }
            catch (Exception ex)
            {
                // Any failure while loading, detecting or building the response reaches the client
                // as status 500 with only the original message.
                throw new WebApiException(ex.Message, System.Net.HttpStatusCode.InternalServerError);
            }
        }

        [HttpPost, NoSignIsAllowed, AdmAuthorize, Route("import")]
        public async Task<string[]> UploadValueToBlob()
        {
            var request = base.Request;
            if (!request.Content.IsMimeMultipartContent())
            {
                // Requests that are not multipart get a null result instead of an error.
                return null;
            }

            MultipartMemoryStreamProvider provider = null;

            try
            {
                provider = await request.Content.ReadAsMultipartAsync();
            }
            catch (IOException e)
            {
                // When reading the multipart body fails with an IOException wrapping another
                // exception, the inner one is thrown instead.
                if (e.InnerException != null)
                {
                    throw e.InnerException;
                }

                throw;
            }

            var result = new System.Collections.Generic.List<string>(provider.Contents.Count);
            foreach (HttpContent content in provider.Contents)
            {
                var blob = await content.ReadAsByteArrayAsync();
                result.Add(this.blobStorage.SaveBlob(blob));
            }

            return result.ToArray();
        }

        [HttpGet, Route("mimeType")]
        public string GetMimeType(string blobId)
        {
            var content = this.blobStorage.LoadBlob(blobId);
            // Unlike GetBlob, this route has no delay and no wrapping, so storage or detection
            // exceptions propagate as they are.
            return MimeTypes.ConvertToString(this.mimeParser.Detect(content));
        }
    }
}
