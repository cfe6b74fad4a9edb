/*
 * Extends the shared modification parameters with the container to create in, the new object's
 * name and type, and optional copy options.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Directory.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Operations {
	public class CreateDirectoryObjectOperationParams : ModifyDirectoryObjectOperationParamsBase
	{
		public DirectoryObjectKey CreateIn { get; set; }
		public string ObjectName { get; set; }
		public string ObjectType { get; set; }

		public CopyObjectOptionsDto CopyOptions { get; set; }
	}
}
