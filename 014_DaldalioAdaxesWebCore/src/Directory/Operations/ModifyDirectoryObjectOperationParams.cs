/*
 * Adds the key of the existing object to modify to the shared modification parameters.
 */
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations {
	public class ModifyDirectoryObjectOperationParams : ModifyDirectoryObjectOperationParamsBase
	{
		public DirectoryObjectKey Object { get; set; }
	}
}
