/*
 * Gets bytes by provider ID asynchronously, with a flag to suppress exceptions.
 */
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary
{
	public interface IBinaryDataProvider
	{
		Task<byte[]> GetDataAsync(BinaryDataProviderId id, bool suppressException);
	}
}
