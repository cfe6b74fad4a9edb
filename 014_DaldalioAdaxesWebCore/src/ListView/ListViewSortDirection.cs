/*
 * Sort direction for list views; Asc is 0 and therefore the default.
 */
namespace Daldalio.Adaxes.Web.Core.ListView
{
	public enum ListViewSortDirection
	{
		Asc, Desc
	}
}
