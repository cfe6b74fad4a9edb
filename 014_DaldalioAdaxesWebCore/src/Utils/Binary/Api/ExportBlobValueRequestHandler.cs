/*
 * Resolves a binary data identifier to bytes through the data provider, then publishes them as an
 * attachment and returns the relative path to the published copy. A missing value is reported as a
 * not-found error, not as the provider's own exception.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary.Api
{
	[ServiceRegistration(typeof(IRequestHandler<ExportBlobValueRequest, string>))]
	public class ExportBlobValueRequestHandler : IRequestHandler<ExportBlobValueRequest, string>
	{
		private readonly IBinaryDataProvider dataProvider;
		private readonly IBlobPublisher blobPublisher;

		public ExportBlobValueRequestHandler(IBinaryDataProvider dataProvider, 
			IBlobPublisher blobPublisher)
		{
			this.dataProvider = dataProvider;
			this.blobPublisher = blobPublisher;
		}

		public async Task<string> Handle(ExportBlobValueRequest request, CancellationToken cancellationToken)
		{
			ArgumentNullException.ThrowIfNull(request, nameof(request));

			byte[] value;
			try
			{
				// Passing suppressException false makes an unknown source or null data throw
				// instead of returning null, so value is never null below.
				value = await dataProvider.GetDataAsync(request.Id, suppressException: false);
			}
			catch (BinaryDataNotExistException e)
			{
				throw new ItemNotFoundException(e.Message);
			}
			
			return blobPublisher.Publish(value, asInline: false);
		}
	}
}
