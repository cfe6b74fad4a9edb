using System.Collections.Generic;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.Core.Favorites.Dto;

/// <summary>
///  Stores information about folders where favorite items are located.
/// </summary>
public class FavoritesFolderDto
{
	/// <summary>
	/// The max length of an identifier of a folder.
	/// </summary>
	public const int IdMaxLength = 36;

	/// <summary>
	/// The max length of a name of a folder.
	/// </summary>
	public const int NameMaxLength = 64;

	/// <summary>
	/// The id of a folder that stores objects or other folders.
	/// </summary>
	public string? Id { get; set; }

	/// <summary>
	/// The display name shown for a folder that stores objects or other folders.
	/// </summary>
	public string? Name { get; set; }

	/// <summary>
	/// A collection of folders that are nested inside the folder.
	/// </summary>
	public IList<FavoritesFolderDto> Folders { get; } = new List<FavoritesFolderDto>();

	/// <summary>
	/// A collection of favorite items that belong to a folder.
	/// All the items are stored with no access check to them.
	/// </summary>
	public IList<DirectoryObjectDto> Objects { get; } = new List<DirectoryObjectDto>();
}
