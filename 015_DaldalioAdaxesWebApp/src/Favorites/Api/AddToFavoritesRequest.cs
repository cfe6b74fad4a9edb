using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Web.App.Favorites.Api
{
	/// <summary>
	/// Represents a request for adding directory objects to the Favorites.
	/// </summary>
	public class AddToFavoritesRequest
	{
		/// <summary>
		/// Keys of directory objects to add to the Favorites.
		/// </summary>
		[Required]
		public DirectoryObjectKey[] ObjectIds { get; set; } = null!;


		/// <summary>
		/// Identifier of a destination folder.
		/// </summary>
		public string? FolderId { get; set; }
	}
}
