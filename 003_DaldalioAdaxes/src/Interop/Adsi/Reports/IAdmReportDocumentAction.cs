/*
 * Declares the COM dual interface, extending IAdmAction, for an action that creates a report
 * document or generates and delivers it, with its name, type, recipient, delivery, log and any
 * exception.
 */
using System;
using System.DirectoryServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Dialog action interface.
	/// </summary>
	[
	ComVisible(true),
	Guid("E3123B4A-D5FB-45AA-A868-1C56837D64BD"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportDocumentAction : IAdmAction
	{
		/// <summary>
		/// Holds CREATE (0) or DELIVER (1).
		/// </summary>
		ADM_REPORTDOCUMENTACTIONTYPE_ENUM ActionType { get; set; }
		ADM_REPORTDOCUMENTTYPE_ENUM DocumentType { get; set; }
		string DocumentName { get; set; }
		/// <summary>
		/// Typed as object, like Exception on IAdmGenerateReportAction.
		/// </summary>
		object Exception { get; set; }
		IAdmExecutionLogEntryCollection Log { get; set; }
		IAdmTop Recipient { get; set; }
		IAdmReportDelivery Delivery { get; set; }
	}
}
