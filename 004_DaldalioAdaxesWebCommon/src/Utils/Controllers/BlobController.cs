namespace Daldalio.Adaxes.Web.Common.Utils.Controllers
{
	using System;
	using System.IO;
	using System.Net;
	using System.Net.Http;
	using System.Net.Http.Headers;
	using System.Threading.Tasks;
	using System.Web.Http;

	using Daldalio.Adaxes.Web.Common.Utils.Http;

	/// <summary>
	/// A controller that handles requests to Blob Storage
	/// </summary>
	public class BlobController : ApiController
	{
		private IBlobStorage blobStorage;


		/// <summary>
		/// Initializes a new instance of the <see cref="BlobController"/> class.
		/// </summary>
		/// <param name="blobStorage">Blob Storage used by the controller.</param>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="blobStorage"/> is <see langword="null"/>.
		/// </exception>
		public BlobController(IBlobStorage blobStorage)
		{
			if (blobStorage == null)
			{
				throw new ArgumentNullException("blobStorage");
			}

			this.blobStorage = blobStorage;
		}


		/// <summary>
		/// Loads and removes blob from the Blob Storage and returns it as a content of HTTP-response.
		/// </summary>
		/// <param name="blobId">Identifier of the blob.</param>
		/// <param name="fileName">Name of the blob.</param>
		/// <returns>
		/// The loaded blob as a content of HTTP-response.
		/// </returns>
		[HttpGet]
		public async Task<HttpResponseMessage> GetBlob(string blobId, string fileName)
		{
			// Any failure, including a missing blob, is reported as 500 with the original
			// exception message.
			try
			{
				// The blob is removed right after it is loaded, so each link works only once and a
				// second request for the same id fails.
				MemoryStream mem = await this.blobStorage.LoadBlobAsync(blobId);
				await this.blobStorage.RemoveBlobAsync(blobId);

				HttpResponseMessage result = Request.CreateResponse(HttpStatusCode.OK);
				result.Content = new StreamContent(mem);
				result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
				// The attachment disposition makes the browser save the content as a file named by
				// the caller's fileName instead of showing it.
				result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
				result.Content.Headers.ContentDisposition.FileName = fileName;

				return result;
			}
			catch (Exception ex)
			{
				throw new WebApiException(ex.Message, HttpStatusCode.InternalServerError);
			}
		}
	}
}
