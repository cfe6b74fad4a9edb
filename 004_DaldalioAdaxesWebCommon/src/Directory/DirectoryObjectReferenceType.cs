/*
 * Reference kinds with fixed values; DirectoryObject is 0, the default.
 */
namespace Daldalio.Adaxes.Web.Common.Directory
{
    public enum DirectoryObjectReferenceType
    {
        DirectoryObject     = 0, 
        Template            = 1,
        UnknownObject       = 2
    }
}
