using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Mime;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary.Api
{
	/// <summary>
	/// Provides a handler for <see cref="GetBlobRequest"/> requests.
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<GetBlobRequest, FileResult>))]
	public class BlobRequestsHandler : 
		IRequestHandler<GetBlobRequest, FileResult>
	{
		/// <summary>
		/// Upper bound of the random delay, in milliseconds.
		/// </summary>
		private const int maxDelay = 1000; /* ms */

		private readonly IBlobPublisher blobPublisher;
		private readonly IMimeParser mimeParser;
		private readonly IDelayer delayer;
		public BlobRequestsHandler(IBlobPublisher blobPublisher, IMimeParser mimeParser, 
			IDelayer delayer)
		{
			this.blobPublisher = blobPublisher;
			this.mimeParser = mimeParser;
			this.delayer = delayer;
		}

		/// <summary>
		/// Returns a published blob once, typed by its content.
		/// </summary>
		public async Task<FileResult> Handle(GetBlobRequest request, CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));
			
			// The random delay comes before the lookup, so response time varies whether or not the
			// blob exists.
			await delayer.RandomDelay(maxDelay);
			
			var blob = blobPublisher.GetPublished(request.Id);
			var type = mimeParser.Detect(blob);
			// Markup (XML, SVG) is never shown inline: the browser would run it in the site's origin.
			var asInline = request.AsInline &&
				MimeTypes.ConvertToString(type).IndexOf("xml", StringComparison.OrdinalIgnoreCase) < 0;

			// A download name makes the result an attachment; without the caller's name the id
			// names the file, as the browser would.
			return new FileStreamResult(new MemoryStream(blob), MimeTypes.ConvertToString(type))
			{
				FileDownloadName = asInline ? null : request.FileName ?? request.Id,
			};
		}
	}
}
