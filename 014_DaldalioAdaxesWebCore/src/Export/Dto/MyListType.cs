/*
 * Kind of personal list being exported: managed objects, department or team.
 */
namespace Daldalio.Adaxes.Web.Core.Export.Dto
{
    public enum MyListType
    {
        ManagedObjects,
        Department,
        Team,
    }
}
