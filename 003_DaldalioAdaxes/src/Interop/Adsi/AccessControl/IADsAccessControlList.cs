/*
 * Imported dual COM interface over an access control list. Entries are added and removed as
 * IDispatch objects, and the list can be enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.AccessControl
{
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[Guid("B7EE91CC-9BDD-11D0-852C-00C04FD8D503")]
	public interface IADsAccessControlList : System.Collections.IEnumerable
	{
		int AclRevision { get; set; }

		int AceCount { get; set; }

		void AddAce([In, MarshalAs(UnmanagedType.IDispatch)] object accessControlEntry);
		void RemoveAce([In, MarshalAs(UnmanagedType.IDispatch)] object accessControlEntry);

		[return: MarshalAs(UnmanagedType.IDispatch)]
		object CopyAccessList();


		/// <summary>
		/// DispId -4 is the standard COM enumerator slot. The `new` keyword hides the inherited
		/// IEnumerable method so that enumeration is routed through it.
		/// </summary>
		[DispId(-4)]
		new System.Collections.IEnumerator GetEnumerator();
	}

}
