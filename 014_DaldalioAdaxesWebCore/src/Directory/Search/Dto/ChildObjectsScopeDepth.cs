/*
 * Search depth with explicit values 0 to 3, from the base object alone to the full subtree.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Dto
{
    public enum ChildObjectsScopeDepth
    {
        BaseObject = 0,
        OneLevel = 1,
        Descendants = 2,
        Subtree = 3,
    }
}
