/*
 * Declares the COM collection returned by a group's Members and a user's Groups, with a count and
 * a filter held as a VARIANT.
 */
using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	[ComImport]
	[Guid("451A0030-72EC-11CF-B03B-00AA006E0975")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IADsMembers : System.Collections.IEnumerable 
	{
		#region Properties

		int Count { get; }

		#endregion

		#region Methods

		/// <summary>
		/// Dispatch id -4 is the standard enumerator id, which lets foreach and COM callers reach
		/// the enumerator. The new keyword hides the IEnumerable declaration.
		/// </summary>
		[DispId(-4)]
		new System.Collections.IEnumerator GetEnumerator();

		#endregion

		#region Properties

		object Filter { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		#endregion
	}
}
