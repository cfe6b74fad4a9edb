/*
 * Declares the COM dual interface that turns search results into one chart item's integer value,
 * driven by a column, a calculation type, and specific-value and min/max settings.
 */
using System;

using Daldalio.Adaxes.Adsi;

using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	[
	ComVisible(true),
	Guid( "CA2E13E6-2F75-41AB-BAD8-CD7B3E06C1B5" ),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportChartItemValueCalculator
	{
		/// <summary>
		/// Typed as object, like the entries of IAdmReportColumns.Columns.
		/// </summary>
		object Column { get;set; }
		/// <summary>
		/// Takes one ADM_REPORTCHARTITEMCALCULATORTYPE_ENUM value, from UNDEFINED (0) through RANGE
		/// (8).
		/// </summary>
		ADM_REPORTCHARTITEMCALCULATORTYPE_ENUM Type { get;set; }
		object SpecificValue { get;set; }
		int SpecificValueMask { get;set; }
		ADM_LOGICALOPERATION_ENUM SpecificValueLogicalOperator { get;set; }
		object MinValue { get;set; }
		object MaxValue { get;set; }

		/// <summary>
		/// Calculates value for item.
		/// </summary>
		int CalculateValue(IAdmSearchResult[] itemsArg, IAdmReportArguments argumentsArg, IAdmExecutionLogEntryCollection logArg);
	}
}
