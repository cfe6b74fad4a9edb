/*
 * Serves blobs from private storage for the authenticated user captured at construction. The
 * provider-id args are the blob id itself, so CreateId and ExtractBlobId are exact inverses.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary
{
	[ServiceRegistration(typeof(IBinaryDataSource))]
	public class BinaryDataSourceStorage : BinaryDataSource
	{
		public const string SourceId = "Storage";

		private readonly IBlobStorage storage;
		private readonly AuthenticatedUserAccountInfo authUserInfo;

		public BinaryDataSourceStorage(IBlobStorage storage, AuthenticatedUserAccountInfo authUserInfo)
		{
			this.storage = storage;
			this.authUserInfo = authUserInfo;
		}

		public override string Id => SourceId;

		public override Task<byte[]> GetDataAsync(string args)
		{
			ArgumentException.ThrowIfNullOrEmpty(args, nameof(args));
			
			// The storage lookup runs synchronously; BinaryDataProvider treats a null result as
			// missing data.
			return Task.FromResult(
				storage.GetPrivate(args, authUserInfo));
		}

		public static BinaryDataProviderId CreateId(string blobId) => 
			new(SourceId, blobId);

		public static string ExtractBlobId(BinaryDataProviderId providerId) => 
			providerId.Args;
	}
}
