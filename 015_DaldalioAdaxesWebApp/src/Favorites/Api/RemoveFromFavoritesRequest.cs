using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Web.Core.Favorites;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Web.App.Favorites.Api
{
	/// <summary>
	/// Defines a client's request to remove folders and objects from the Favorites.
	/// </summary>
	public class RemoveFromFavoritesRequest
	{
		/// <summary>
		/// Identifiers of folders and objects to remove from the Favorites.
		/// </summary>
		[Required]
		public string[] Ids { get; set; } = null!;
	}
}
