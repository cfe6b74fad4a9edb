using System;

using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Conditions that include objects in (or exclude them from) a report.
	/// </summary>
	[
	ComVisible(true),
	Guid("73A265D5-8D34-42D5-9396-9E38FC3EF2FF"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportIncludeObjectConditions
	{
		/// <summary>
		/// True: the conditions define excluded objects; false: included objects.
		/// </summary>
		bool Exclude { get; set; }

		/// <summary>
		/// Combines the condition sets.
		/// </summary>
		ADM_LOGICALOPERATION_ENUM ConditionSetLogicalOperator { get; set; }

		IAdmConditionSet[] Conditions { get; set; }

		/// <summary>
		/// Creates a condition set to use in Conditions.
		/// </summary>
		IAdmConditionSet CreateConditionSet();
	}
}
