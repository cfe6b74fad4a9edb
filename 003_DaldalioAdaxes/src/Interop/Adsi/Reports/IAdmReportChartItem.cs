/*
 * Declares one chart entry with a label, tooltip and color, a value calculator, and a link to
 * another report with its own arguments.
 */
using System;

using Daldalio.Adaxes.Adsi;

using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	[
	ComVisible(true),
	Guid( "DEC623CB-B960-440A-8DB9-92D03CFF41BD" ),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportChartItem
	{
		string Label { get;set; }
		/// <summary>
		/// Has no setter, so callers can configure the returned calculator but cannot swap it for
		/// another.
		/// </summary>
		IAdmReportChartItemValueCalculator ValueCalculator { get; }
		string Tooltip { get;set; }
		int Color { get;set; }
		IAdmReport LinkedReport { get; set; }
		IAdmReportArguments LinkedReportArguments { get; set; }
	}
}
