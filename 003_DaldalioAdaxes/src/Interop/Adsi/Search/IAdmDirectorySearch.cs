using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.CompilerServices;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Criteria;

namespace Daldalio.Adaxes.Interop.Adsi.Search
{
    /// <summary>
    /// IUnknown-only, so clients bind through the vtable; COM interop leaves the inherited
    /// IDirectorySearch members out of it, so they are reached by querying for IDirectorySearch.
    /// </summary>
    [ComVisible(true)]  
	[Guid("F4B48317-9FFB-400E-A577-CBB89F08A511")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAdmDirectorySearch : IDirectorySearch
    {  
		/// <summary>
		/// Returns a search handle as a 64-bit value for later GetNextPage calls.
		/// </summary>
		long ExecuteSearch(IAdmCriteria criteriaArg, string[] propertiesToLoadArg);

        /// <summary>
        /// PreserveSig keeps the HRESULT as the return value, so end-of-results status codes reach
        /// the caller instead of raising exceptions.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U4)]
		[PreserveSig]
		int GetNextPage([In] long searchHandleArg, out IAdmSearchResult[] searchResultArgs);
	
    }
}
