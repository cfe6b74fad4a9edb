/*
 * Lists service sessions by index or enumeration, and offers Disconnect, which takes the session
 * as a VARIANT, and Ban, which takes a host name and seconds.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Management
{
	using System.Collections;
	using System.Runtime.InteropServices;
	using System;

	[ComVisible(true),
	 InterfaceType(ComInterfaceType.InterfaceIsDual),
	 Guid("5CC40BB8-DFC9-448d-AFF8-6C6381A259FE")]
	public interface IAdmServiceSessions : IEnumerable
	{
		int Count { get; }

		IAdmServiceSession GetItem(int indx);

		void Disconnect([MarshalAs(UnmanagedType.Struct)] object session);
	
		void Ban(string dnsHostnameArg, int banDurationSeconds);

		DateTime AsOfDate { get; }
	}
}
