using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Export.Dto
{
	/// <summary>
	/// Exports a directory object: a container its children, any other object itself.
	/// </summary>
	public class ExportDataDirectoryObjectDto : ExportDataDto
	{
		public DirectoryObjectKey ObjectId { get; set; }
	}
}
