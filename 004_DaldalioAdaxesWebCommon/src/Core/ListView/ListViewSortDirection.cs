/*
 * Sort direction; Asc is 0, so it is the default value.
 */
namespace Daldalio.Adaxes.Web.Common.Core.ListView
{
    public enum ListViewSortDirection
    {
        Asc = 0,
        Desc = 1,
    }
}
