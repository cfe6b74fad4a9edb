/*
 * Lets callers pass a provider id as text; a string without a colon yields null data without
 * consulting any source, even when exceptions are not suppressed.
 */
using System;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary
{
	public static class BinaryDataProviderExtensions
	{
		public static Task<byte[]> GetDataAsync(this IBinaryDataProvider instance, 
			string id, bool suppressException)
		{
			ArgumentNullException.ThrowIfNull(instance, nameof(instance));
			ArgumentException.ThrowIfNullOrEmpty(id, nameof(id));

			if (!BinaryDataProviderId.TryParse(id, out var dataProviderId))
				return Task.FromResult<byte[]>(null);
			
			return instance.GetDataAsync(dataProviderId, suppressException);
		}
	}
}
