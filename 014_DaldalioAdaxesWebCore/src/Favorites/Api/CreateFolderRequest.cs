using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Favorites.Api;

/// <summary>
/// Contains information about request to add a folder to the server favorites.
/// </summary>
/// <seealso cref="GetFavoritesRequest"/>
public class CreateFolderRequest : GetFavoritesRequest
{
	/// <summary>
	/// The id of a folder that is going to be created.
	/// </summary>
	[StringLength(36)]
	public string? Id { get; set; }

	/// <summary>
	/// The name of a created folder.
	/// </summary>
	[Required, StringLength(64)]
	public string? Name { get; set; }

	/// <summary>
	/// The id of a parent folder where the created folder should be stored.
	/// </summary>
	public string? ParentId { get; set; }
}
