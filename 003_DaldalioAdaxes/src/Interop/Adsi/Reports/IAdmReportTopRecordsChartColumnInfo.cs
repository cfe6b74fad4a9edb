/*
 * Describes one column of a top-records chart, given as a column object and a custom display name.
 */
using System;

using Daldalio.Adaxes.Adsi;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	[
	ComVisible(true),
	Guid("A11A23C8-99B7-4BDD-A3F8-7F6E8CDA0DB5"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportTopRecordsChartColumnInfo
	{
		object Column { get;set; }
		string CustomDisplayName { get;set; }
	}
}
