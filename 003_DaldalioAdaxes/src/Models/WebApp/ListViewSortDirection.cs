/*
 * Sort order of a list-view column. Asc is 0 and Desc is 1, and these values enter
 * ListViewSortParamsDto's hash directly.
 */
namespace Daldalio.Adaxes.Models.WebApp
{
	public enum ListViewSortDirection
	{
		Asc,
		Desc
	}
}
