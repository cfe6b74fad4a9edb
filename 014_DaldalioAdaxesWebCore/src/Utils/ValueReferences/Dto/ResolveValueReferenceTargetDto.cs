using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;

/// <summary>
/// The directory object that value references are resolved for: an existing object or an unbound
/// child, and the modifications not yet saved that the templates should see.
/// </summary>
public class ResolveValueReferenceTargetDto
{
	/// <summary>
	/// Gets or sets the key of the object.
	/// </summary>
	public DirectoryObjectKey Id { get; set; }

	/// <summary>
	/// Gets or sets the pending modifications of the object; null when there are none.
	/// </summary>
	public DirectoryPropertyModificationDto[] Properties { get; set; }
}
