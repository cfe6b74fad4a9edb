using Daldalio.Adaxes.Directory.EditValues;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.Directory.PropertyValues;

/// <summary>
/// Contains parameters for creating a <see cref="DirectoryPropertyValueSession"/> for a specified
/// <see cref="IDirectoryObject"/>.
/// </summary>
public class CreateSessionParams
{
	/// <summary>
	/// Gets or sets the target <see cref="IDirectoryObject"/> for the session.
	/// </summary>
	public IDirectoryObject DirectoryObject { get; set; }

	/// <summary>
	/// Gets or sets the mode in which the session is to be created (e.g., read-only, read-write).
	/// </summary>
	public EditDirectoryValuesMode Mode { get; set; }

	/// <summary>
	/// Gets or sets an array of property names that the session is allowed to access or modify.
	/// </summary>
	public string[]? Properties { get; set; }

	/// <summary>
	/// Gets or sets an array of initial values to populate the session with.
	/// </summary>
	public PropertyInitialValuesDto[]? InitialValues { get; set; }

	/// <summary>
	/// Gets or sets the key identifying a directory object from which to copy initial values or settings,
	/// if applicable.
	/// </summary>
	public DirectoryObjectKey? CopyFrom { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether the session should allow changes to
	/// properties that are not considered "suitable" for modification.
	/// </summary>
	public bool AllowNonSuitableProperties { get; set; }
}
