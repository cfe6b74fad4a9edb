/*
 * Kinds of target a directory object reference can point to; the default is DirectoryObject.
 */
namespace Daldalio.Adaxes.Web.Core.Directory
{
	public enum DirectoryObjectReferenceType
	{
		DirectoryObject,
		Template,
		UnknownObject
	}
}
