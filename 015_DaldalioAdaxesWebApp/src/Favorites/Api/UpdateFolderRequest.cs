/*
 * Request to change one Favorites folder; ReturnValue decides whether the controller returns the
 * refreshed Favorites or null.
 */
using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Web.Core.Favorites.Dto;


namespace Daldalio.Adaxes.Web.App.Favorites.Api
{
	public class UpdateFolderRequest
	{
		public string? Id { get; set; }

		[Required]
		public UpdateFolderChangesDto Changes { get; set; } = null!;

		public bool ReturnValue { get; set; }
	}
}
