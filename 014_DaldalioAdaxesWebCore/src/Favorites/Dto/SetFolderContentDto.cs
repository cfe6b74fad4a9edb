using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Favorites.Dto;

/// <summary>
/// Contains information about a folder content.
/// </summary>
public class SetFolderContentDto
{
	/// <summary>
	/// A collection of folders that are nested inside the folder.
	/// </summary>
	public SetFolderDto[]? Folders { get; set; }

	/// <summary>
	/// A collection of favorite items that belong to a folder.
	/// </summary>
	public DirectoryObjectKey[]? Objects { get; set; }
}
