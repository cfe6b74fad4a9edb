/*
 * Declares a report's search conditions as condition sets joined by one logical operator, together
 * with an Exclude flag.
 */
using System;

using Daldalio.Adaxes.Adsi;

using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Identifies report LDAP query.
	/// </summary>
	[
	ComVisible(true),
	Guid("F146056C-44DB-4D6A-9D90-E8791F39A195"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportConditions
	{
		bool Exclude { get;set; }
		ADM_LOGICALOPERATION_ENUM LogicalOperator { get;set; }
		IAdmConditionSet[] Conditions { get; set;  }

		/// <summary>
		/// Makes a new IAdmConditionSet of the same type stored in Conditions.
		/// </summary>
		IAdmConditionSet CreateConditionSet();
	}
}
