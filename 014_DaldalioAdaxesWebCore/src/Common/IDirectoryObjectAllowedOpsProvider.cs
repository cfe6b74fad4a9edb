/*
 * Asynchronously returns the operations allowed on a directory object.
 */
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.Common
{
	public interface IDirectoryObjectAllowedOpsProvider
	{
		Task<DirectoryObjectAllowedOperations> GetAllowedOperations();
	}
}
