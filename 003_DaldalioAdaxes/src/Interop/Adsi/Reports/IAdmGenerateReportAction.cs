/*
 * Declares the COM dual interface for an action that generates a report, extending IAdmAction with
 * its stage, arguments, execution log and any exception.
 */
using System;
using System.DirectoryServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.ListItems;


namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Generates report by base settings and arguments.
	/// </summary>
	[
	ComVisible(true),
	Guid("3117360E-2F81-472B-9C7C-20A3F766D802"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmGenerateReportAction : IAdmAction
	{
		/// <summary>
		/// Holds one ADM_GENERATEREPORTACTIONSTAGE_ENUM value: START (0), FINISH (1) or
		/// CONFIGURATION (2).
		/// </summary>
		ADM_GENERATEREPORTACTIONSTAGE_ENUM Stage { get; set; }
		IAdmReportArguments Arguments { get; set; }
		IAdmExecutionLogEntryCollection Log { get; set; }
		object Exception { get; set; }
	}
}
