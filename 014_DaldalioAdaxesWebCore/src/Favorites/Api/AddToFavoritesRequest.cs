using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Favorites.Api;

/// <summary>
/// Contains information about request to add data to the server favorites.
/// </summary>
/// <seealso cref="GetFavoritesRequest" />
public class AddToFavoritesRequest : GetFavoritesRequest
{
	/// <summary>
	/// A collection of identifiers of the objects to add to favorites.
	/// </summary>
	[Required]
	public DirectoryObjectKey[]? ObjectIds { get; set; }

	/// <summary>
	/// The id of a folder where new favorite objects should be added to.
	/// </summary>
	public string? FolderId { get; set; }
}
