using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Http;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary.Api
{
	/// <summary>
	/// Represents a handler for the <see cref="UploadFileRequest"/> requests.
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<UploadFileRequest, string>))]
	public class UploadFileRequestHandler : IRequestHandler<UploadFileRequest, string>
	{
		private readonly IBlobStorage blobStorage;
		private readonly AuthenticatedUserAccountInfo authUserInfo;

		/// <summary>
		/// Initializes a new instance of the <see cref="UploadFileRequestHandler"/> class.
		/// </summary>
		/// <param name="blobStorage">The BLOB storage to which to upload the file.</param>
		/// <param name="authUserInfoProvider">The provider of the authenticated user on whose behalf to upload the file.</param>
		public UploadFileRequestHandler(IBlobStorage blobStorage, 
			IAuthenticatedUserInfoProvider authUserInfoProvider)
		{
			this.blobStorage = blobStorage;
			// The user is read once, when the handler is created.
			authUserInfo = authUserInfoProvider.GetAuthUserInfo();
		}

		/// <summary>
		/// Uploads the file to the BLOB storage.
		/// </summary>
		/// <param name="request">The request to upload the file.</param>
		/// <param name="cancellationToken">Enables cancellation of a request.</param>
		/// <returns>The identifier of the file uploaded to the storage.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="request"/> is <see langword="null" />.</exception>
		public async Task<string> Handle(UploadFileRequest request, CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));
			
			// A new 32-hex-digit guid, so every upload gets a fresh id.
			var id = Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);
			using (var stream = new MemoryStream())
			{
				// The whole file is buffered in memory before it is stored.
				await request.File.CopyToAsync(stream, cancellationToken);
				// Stored privately under the uploading user's account info, so
				// BinaryDataSourceStorage can tie reads to that account.
				blobStorage.AddPrivate(id, stream.ToArray(), true, authUserInfo);
			}
			
			// Returned as "Storage:{id}", ready to be passed back as a binary data provider id.
			return BinaryDataSourceStorage.CreateId(id).ToString();
		}
	}
}
