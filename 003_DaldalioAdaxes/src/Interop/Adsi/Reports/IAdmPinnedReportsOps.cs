using System;

using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Interop.Adsi.Utils;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// The object contains all pinned reports of the current user.
	/// </summary>
	[
	InterfaceType( ComInterfaceType.InterfaceIsDual ),
	ComVisible( true ),
	Guid( "75400495-90E5-498F-94BF-B83D56374091" )
	]
	public interface IAdmPinnedReportsOps
	{
		/// <summary>
		/// Returns an array of pinned reports.
		/// </summary>
		IAdmPinnedReport[] GetPinnedReports();
	}
}
