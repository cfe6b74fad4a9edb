using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Represents a pinned report.
	/// </summary>
	[
	InterfaceType( ComInterfaceType.InterfaceIsDual ),
	ComVisible( true ),
	Guid( "A15EE55D-0A3E-43F3-A7D8-32312DDFF18E" )
	]
	public interface IAdmPinnedReport
	{
		/// <summary>
		/// Gets or sets a name of the object.
		/// </summary>
		string DisplayName { get; set; }

		/// <summary>
		/// Gets or sets the pinned report.
		/// </summary>
		IAdmReport Report { get; set; }

		/// <summary>
		/// Gets or sets the arguments of the pinned report.
		/// </summary>
		IAdmReportArguments ReportArguments { get; set; }

		/// <summary>
		/// Gets an objectGUID attribute of an object.
		/// </summary>
		byte[] ObjectGuid { get; }

		/// <summary>
		/// Gets a value that indicates when the report was created in Adaxes.
		/// </summary>
		DateTime WhenCreated { get; }
	}
}
