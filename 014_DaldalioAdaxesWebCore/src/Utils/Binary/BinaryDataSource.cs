/*
 * Base for sources that map an argument string to bytes under a fixed Id.
 */
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.Utils.Binary
{
	public abstract class BinaryDataSource : IBinaryDataSource
	{
		public abstract string Id { get; }
		
		public abstract Task<byte[]> GetDataAsync(string args);
	}
}
