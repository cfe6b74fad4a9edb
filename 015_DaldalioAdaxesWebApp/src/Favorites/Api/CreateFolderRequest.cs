using System.ComponentModel.DataAnnotations;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Favorites.Folders;


namespace Daldalio.Adaxes.Web.App.Favorites.Api
{
	/// <summary>
	/// Represents a request for creation of a new folder in the Favorites.
	/// </summary>
	public class CreateFolderRequest
	{
		/// <summary>
		/// Folder unique identifier.
		/// </summary>
		[StringLength(36)]
		public string? Id { get; set; }


		/// <summary>
		/// Folder name or ID.
		/// </summary>
		[Required]
		[StringLength(64)]
		public string Name { get; set; } = null!;


		/// <summary>
		/// Identifier of a parent folder; <see langword="null"/> to create a root-level folder.
		/// </summary>
		public string? ParentId { get; set; }
	}
}
