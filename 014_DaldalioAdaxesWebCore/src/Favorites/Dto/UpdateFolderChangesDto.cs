using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Favorites.Dto;

/// <summary>
/// Contains information about updates of a folder.
/// All the fields are optional. If the field is specified, it is updated, otherwise, if it is not set,
/// its data will not be changed at the time of the update.
/// Other changes, such as folder moving, in this dto isn't provided.
/// </summary>
public class UpdateFolderChangesDto
{
	/// <summary>
	/// This is the same as <see cref="FavoritesFolderDto.Name"/>.
	/// </summary>
	[StringLength(64)]
	public string? Name { get; set; }

	/// <summary>
	/// A collection of ids of folders that belongs to some folder.
	/// It is used to update the structure of a folder.
	/// If a child folder id is specified, its folder will be moved inside the specified folder.
	/// This, as specified in <see cref="UpdateFolderChangesDto"/>, is used to synchronize the structure of a folder in a client application and the server.
	/// </summary>
	public string[]? ChildFolderIds { get; set; }

	/// <summary>
	/// A collection of object identifiers that should belongs to a folder.
	/// If the identifier of an object is specified, the corresponding object will be in turn moved inside the specified folder.
	/// This, as specified in <see cref="UpdateFolderChangesDto"/>, is used to synchronize the structure of a folder in a client application and the server.
	/// </summary>
	public DirectoryObjectKey[]? ObjectIds { get; set; }
}
