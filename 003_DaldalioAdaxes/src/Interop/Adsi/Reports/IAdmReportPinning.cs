using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Contains methods for working with pinning.
	/// </summary>
	[
	InterfaceType( ComInterfaceType.InterfaceIsDual ),
	ComVisible( true ),
	Guid( "AFC992C8-3FE9-4CC7-8437-4831ABCE1909" )
	]
	public interface IAdmReportPinning
	{
		/// <summary>
		/// Returns TRUE if the current user has this report in Pinned Reports.
		/// Otherwise, returns FALSE.
		/// </summary>
		bool IsPinned();

		/// <summary>
		///	Pins the specified report with the given arguments for the current
		/// user. This method adds the report with the given arguments to the
		/// Pinned Reports list.
		/// </summary>
		void Pin( string displayNameArg, IAdmReportArguments argumentsArg );

		/// <summary>
		///	Unpins the report for the current user. This method removes the
		/// report from the Pinned Reports list.
		/// </summary>
		void Unpin();
	}
}
