/*
 * Declares the base COM dual interface shared by report charts, which IAdmReportChartMultiItem and
 * IAdmReportChartTopRecords extend with items or records.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.ListItems;

using System.Runtime.InteropServices;
using Daldalio.Adaxes;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Interface for all report chart types.
	/// </summary>
	[
	ComVisible(true),
	Guid( "E474386A-26FE-46C3-97F1-E7F4A7BA2E09" ),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportChart
	{
		bool Enabled { get;set; }
		/// <summary>
		/// Get-only; holds one ADM_REPORTCHARTTYPE_ENUM value, the same type that
		/// IAdmReportConfiguration.CreateChart takes.
		/// </summary>
		ADM_REPORTCHARTTYPE_ENUM Type { get; }
		int Color { get;set; }
		bool DisplayTotalCount { get;set; }
		IAdmExecutionLogEntryCollection Log { get; }
		string[] GetInvolvedAdObjectProperties();
	}
}
