/*
 * Declares a chart that lists a set number of records, described by a first column and a sort
 * column with a sort direction.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Search;

using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	[
	ComVisible(true),
	Guid( "D9428C3B-AA88-4CDA-A6B8-E00E6CF58D92" ),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportChartTopRecords : IAdmReportChart
	{
		int NumberOfRecords { get; set; }
		IAdmReportTopRecordsChartColumnInfo FirstColumn { get; }
		IAdmReportTopRecordsChartColumnInfo SortByColumn { get; }
		bool SortDescending { get; set; }
		/// <summary>
		/// Takes the list items and the columns to fetch, and returns search results instead of
		/// chart values.
		/// </summary>
		IAdmSearchResult[] GetRecords(IAdmListItems itemsArg, object[] columnsToFetchArg);
	}
}
