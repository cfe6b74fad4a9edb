using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

namespace Daldalio.Adaxes.Web.Core.Export.Dto
{
	/// <summary>
	/// Exports the objects a search scope finds.
	/// </summary>
	public class ExportDataSearchDto : ExportDataDto
	{
		public DirectorySearchScopeDto Scope { get; set; }
	}
}
