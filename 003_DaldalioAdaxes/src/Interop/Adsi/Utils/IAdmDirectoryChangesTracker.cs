/*
 * GetStateSnapshot returns a snapshot as a VARIANT. A caller later passes that snapshot back to
 * IsUpToDate, which takes it by reference and returns a bool.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
    [ComVisible(true)]  
	[Guid("F01C2DC9-EC3C-400C-8465-2E83F4D1492A")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmDirectoryChangesTracker
	{
 		[return:MarshalAs(UnmanagedType.Struct)]
		object GetStateSnapshot();

		bool IsUpToDate([MarshalAs(UnmanagedType.Struct)] ref object stateSnapshotArg);
	}
}
