using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
	/// <summary>
	/// Describes a request to delete a directory object.
	/// </summary>
	public class DeleteDirectoryObjectRequest : DirectoryObjectOperationRequest
	{
	}
}
