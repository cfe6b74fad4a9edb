/*
 * Why a column adds fetch info to a builder; Unknown is 0 and the default.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
	public enum AddRequiredFetchInfoPurpose
	{
		Unknown,
		GetValue,
		FetchAllValues,
		PrefetchVisibleColumns,
		PrefetchSortBy,
		PrefetchGroupBy,
		PrefetchFilter,
		ResetValues,
		Export
	}
}
