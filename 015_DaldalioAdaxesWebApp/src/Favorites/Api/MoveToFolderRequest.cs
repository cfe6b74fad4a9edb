using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Favorites.Folders;


namespace Daldalio.Adaxes.Web.App.Favorites.Api
{
	/// <summary>
	/// Represents a request for moving object(s) or folder(s) to another folder.
	/// </summary>
	public class MoveToFolderRequest
	{
		/// <summary>
		/// Identifiers of objects or folders to move.
		/// </summary>
		[Required]
		public string[] Ids { get; set; } = null!;


		/// <summary>
		/// Identifier of target parent folder or <see langword="null"/> to move to the Favorties root level.
		/// </summary>
		public string? NewParentId { get; set; }
	}
}
