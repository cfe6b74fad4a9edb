/*
 * Named byte source that fetches data for an args string.
 */
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary
{
	public interface IBinaryDataSource
	{
		string Id { get; }
		Task<byte[]> GetDataAsync(string args);
	}
}
