/*
 * Sort order, where Asc (0) is ascending and Desc (1) descending.
 */
namespace Daldalio.Adaxes.Models.WebApp
{
	public enum SortDirection
	{
		Asc = 0,
		Desc = 1
	}
}
