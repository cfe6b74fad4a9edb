using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
	/// <summary>
	/// Represents the action that builds a password self-service report.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmPasswordSelfServiceReportAction : IAdmAction
	{
		ADM_PSSREPORTTYPE_ENUM ReportType { get; set; }

		ADM_PSSREPORTOPERATION_ENUM ReportOperation { get; set; }
	}
}
