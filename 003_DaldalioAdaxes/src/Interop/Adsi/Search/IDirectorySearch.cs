/*
 * Imports ADSI's IDirectorySearch, so members map onto the native vtable in declared order;
 * reordering them would call the wrong slots. A search runs as ExecuteSearch for a handle, then
 * GetFirstRow or GetNextRow. Each column is read with GetNextColumnName and GetColumn into a
 * caller-supplied buffer that FreeColumn releases, and CloseSearchHandle ends the search. Row and
 * column-name calls use PreserveSig, returning the raw HRESULT, including the success codes that
 * signal no more rows or columns.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.CompilerServices;

namespace Daldalio.Adaxes.Interop.Adsi.Search
{
    [ComImport]  
	[Guid("109BA8EC-92F0-11D0-A790-00C04FD8D5A8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDirectorySearch
	{
		void SetSearchPreference([In]IntPtr searchPreference, [In] int numPreferences);

		/// <summary>
		/// The native side reads numberAttributes names, so this count must equal
		/// attributeNames.Length.
		/// </summary>
		void ExecuteSearch(
			[In][MarshalAs(UnmanagedType.LPWStr)]string searchFilter,
			[In][MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)]
            string[] attributeNames, 
            [In]int numberAttributes,
			out IntPtr searchHandle);

		void AbandonSearch([In] IntPtr searchHandle);

        [return: MarshalAs(UnmanagedType.U4)]
		[PreserveSig]
		int GetFirstRow([In] IntPtr searchHandle);

        [return: MarshalAs(UnmanagedType.U4)]
		[PreserveSig]
		int GetNextRow([In] IntPtr searchHandle);

        [return: MarshalAs(UnmanagedType.U4)]
		[PreserveSig]
        int GetPreviousRow([In] IntPtr searchHandle);
		
        [return: MarshalAs(UnmanagedType.U4)]
		[PreserveSig]
        int GetNextColumnName(
			[In] IntPtr searchHandle,
			[MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(NonAutomation.AdsMemoryStringMarshaler))] out string columnName);
		
        void GetColumn(
			[In] IntPtr searchHandle, 
			[In][MarshalAs(UnmanagedType.LPWStr)]string columnName,
			[In] IntPtr searchColumn);
		
        void FreeColumn([In] IntPtr searchColumn);
		
        void CloseSearchHandle([In] IntPtr searchHandle);
		
    }
}
