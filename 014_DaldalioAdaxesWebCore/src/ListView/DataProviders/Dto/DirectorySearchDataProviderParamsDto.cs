/*
 * Request parameters for a directory search list view data provider: an optional search scope and
 * object name.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Dto;

public class DirectorySearchDataProviderParamsDto : ListViewDataProviderParamsDto
{
    public const string TypeName = "DirectorySearch";

    public Directory.Search.Dto.DirectorySearchScopeDto? Scope { get; set; }

    public string? ObjectName { get; set; }
}
