/*
 * Declares a chart built from a settable array of IAdmReportChartItem entries, which CreateItem
 * produces and whose values are computed in one call.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ListItems;

using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	[
	ComVisible(true),
	Guid( "27F1898C-8924-4A5D-9A4C-2FAD1B985FD7" ),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportChartMultiItem : IAdmReportChart
	{
		IAdmReportChartItem[] Items { get;set; }

		/// <summary>
		/// Returns integer values, the same type that
		/// IAdmReportChartItemValueCalculator.CalculateValue gives for a single item.
		/// </summary>
		int[] CalculateChartItemValues(IAdmListItems itemsArg, IAdmReportArguments argumentsArg);

		IAdmReportChartItem CreateItem();
	}
}
