/*
 * Names three list kinds, each with a fixed explicit integer value, starting at zero.
 */
namespace Daldalio.Adaxes.Web.App.Export.Dto
{
    public enum MyListType
    {
        ManagedObjects = 0,
        Department = 1,
        Team = 2
    }
}
