/*
 * Client request that replaces the Favorites contents and optionally asks for the updated contents
 * back.
 */
using Daldalio.Adaxes.Web.Core.Favorites.Dto;

namespace Daldalio.Adaxes.Web.App.Favorites.Api
{
	public class UpdateFavoritesRequest
	{
		public string? LastFolderId { get; set; }
		public SetFolderContentDto? Root { get; set; }
		public bool ReturnValue { get; set; }
	}
}
