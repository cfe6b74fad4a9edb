/*
 * Holds the inputs for creating a directory object: the container, the new object's name and type,
 * and optional copy options. These sit on top of the inherited modification parameters.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.App.Directory.Dto;

namespace Daldalio.Adaxes.Web.App.Directory.Operations
{
	public class CreateDirectoryObjectOperationParams :
		ModifyDirectoryObjectOperationParamsBase
	{
		public DirectoryObjectKey CreateIn { get; set; }

		public string ObjectName { get; set; }
		public string ObjectType { get; set; }
		public CopyObjectOptionsDto CopyOptions { get; set; }
	}
}
