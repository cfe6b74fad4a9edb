using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Favorites.Dto;

/// <summary>
/// Contains information about a folder that should be added to the favorites.
/// </summary>
public class SetFolderDto : SetFolderContentDto
{
	/// <summary>
	/// This is the same as <see cref="FavoritesFolderDto.Id"/>
	/// </summary>
	[StringLength(36)]
	public string? Id { get; set; }

	/// <summary>
	/// This is the same as <see cref="FavoritesFolderDto.Name" />.
	/// </summary>
	[Required, StringLength(64)]
	public string? Name { get; set; }
}
