using System;

using Daldalio.Adaxes.Adsi;

using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Identifies report custom column.
	/// </summary>
	[
	ComVisible(true),
	Guid("63058B06-2B29-4762-ADFF-84CFEDF1E3F9"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportCustomColumn
	{
		/// <summary>
		/// Gets or sets column id.
		/// </summary>
		string ID { get;set; }

		/// <summary>
		/// Gets or sets column display name.
		/// </summary>
		string DisplayName { get;set; }

		/// <summary>
		/// Gets or sets column type.
		/// </summary>
		ADM_REPORTCUSTOMCOLUMNTYPE_ENUM Type { get;set; }

		/// <summary>
		/// Gets or sets column value generation type.
		/// </summary>
		ADM_REPORTCUSTOMCOLUMNGENERATIONTYPE_ENUM ValueGenerationType { get;set; }

		/// <summary>
		/// Gets or sets column value template.
		/// </summary>
		string Template { get;set; }

		/// <summary>
		/// Gets or sets column value script.
		/// </summary>
		string Script { get;set; }

		/// <summary>
		/// Gets script RunAs object.
		/// </summary>
		IAdmRunAs RunScriptAs { get; }

		/// <summary>
		/// Creates a copy of this object with all variables or macro expressions in settings replaced by their values.
		/// </summary>
		IAdmReportCustomColumn ResolveValueReferences(IAdmReportArguments argumentsArg, out string[] warningsArg);

		/// <summary>
		/// Executes a custom column script.
		/// </summary>
		object TestScript(IAdmReportArguments argumentsArg, IAdmTop objectArg, out IAdmOperationInfo operationInfoArg);
	}
}
