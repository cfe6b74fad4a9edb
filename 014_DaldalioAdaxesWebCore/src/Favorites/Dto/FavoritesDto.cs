using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.Core.Favorites.Dto;

/// <summary>
///  Stores information about the saved favorites.
/// </summary>
public class FavoritesDto
{
	/// <summary>
	/// The structure of folders and favorites.
	/// </summary>
	public FavoritesFolderDto? Root { get; set; }

	/// <summary>
	/// The id of the last folder that was selected for saving / adding favorites.
	/// </summary>
	public string? LastFolderId { get; set; }
}
