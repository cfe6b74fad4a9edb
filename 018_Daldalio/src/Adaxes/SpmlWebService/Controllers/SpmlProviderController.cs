/*
 * Handles POSTs to SpmlProvider.ashx inside RunAsContextUser: it buffers the request body, passes
 * it to the shared SPML RPC dispatcher and returns the output as text with the dispatcher's
 * content type.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.SpmlWebService.Common;
using Daldalio.Adaxes.SpmlWebService.Utils;
using Daldalio.Spml2Library.Transport;

namespace Daldalio.Adaxes.SpmlWebService.Controllers
{
	[Route(SpmlProviderController.Route)]
	public class SpmlProviderController : ControllerBase
	{
		public const string Route = "SpmlProvider.ashx";

		[HttpPost]
		public Task<IActionResult> ProcessRequest()
		{
			return ControllerContext.HttpContext.RunAsContextUser(async () =>
			{
				// Each request gets a fresh ExecutionContext before dispatching.
				Common.ExecutionContext.Current = new Common.ExecutionContext();

				using var requestStream = new MemoryStream();
				using var resultStream = new MemoryStream();
				try
				{
					await Request.Body.CopyToAsync(requestStream)
						.ConfigureAwait(true);
					// CopyToAsync leaves the position at the end, so the buffer is rewound or the
					// dispatcher would read nothing.
					requestStream.Seek(0, SeekOrigin.Begin);

					var dispatcher = RpcDispatcherProvider.Instance.Dispatcher;
					dispatcher.DispatchRequest(requestStream, resultStream);
					resultStream.Flush();
					
					return Content(System.Text.Encoding.UTF8.GetString(resultStream.ToArray()), dispatcher.ContentType);
				}
				catch (Exception ex)
				{
					// Any failure returns status 500 with the exception message as the body.
					return StatusCode(StatusCodes.Status500InternalServerError, ex.Message);
				}
			});
		}
	}
}
