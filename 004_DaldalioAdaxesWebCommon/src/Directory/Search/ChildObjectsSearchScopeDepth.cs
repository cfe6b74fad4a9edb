/*
 * Search depths with explicit values 0 to 3, from BaseObject to Subtree.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
    public enum ChildObjectsSearchScopeDepth
    {
        BaseObject = 0,
        OneLevel = 1,
        Descendants = 2,
        Subtree = 3
    }
}
