/*
 * One home page directory entry: a reference to a directory object and the scope used to display
 * it.
 */
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

public class DirectoryObjectItemDto
{
	public DirectoryObjectReferenceDto ObjectReference { get; set; }

	public DirectoryObjectsDisplayScope Scope { get; set; }
}
