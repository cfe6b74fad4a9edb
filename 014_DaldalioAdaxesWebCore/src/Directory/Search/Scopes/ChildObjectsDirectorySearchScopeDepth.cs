/*
 * Depth choices for searching below a base object, numbered 0 to 3 in declared order.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes {
    public enum ChildObjectsDirectorySearchScopeDepth {
        BaseObject,
        OneLevel,
        Descendants,
        Subtree
    }
}
