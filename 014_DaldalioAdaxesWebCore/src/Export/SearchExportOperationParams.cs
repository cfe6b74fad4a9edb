using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

namespace Daldalio.Adaxes.Web.Core.Export;

/// <summary>
/// Parameters for exporting the objects a search scope finds.
/// </summary>
public class SearchExportOperationParams : ExportOperationParams
{
    public DirectorySearchScopeDto SearchScope { get; set; }
}
