using System;
using Daldalio.Adaxes.Adsi;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Utils;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Helps to determine whether reports or overviews collection was changed.
	/// </summary>
	[
	ComVisible(true),
	Guid("494D0935-42E7-4AD8-8BA7-9BF522B8B0A7"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportsTrackChangesOps
	{
		/// <summary>
		/// Gives separate trackers, so changes to reports and changes to overviews are detected
		/// independently.
		/// </summary>
		IAdmDirectoryChangesTracker GetReportChangesTracker();
		IAdmDirectoryChangesTracker GetReportOverviewChangesTracker();
	}
}
