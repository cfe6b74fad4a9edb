/*
 * Collects searcher objects through Add, each passed as a bare IUnknown, and returns a single
 * object from GetResult, also as IUnknown. Two read-write flags, TrackDuplicates and
 * SimultaneousSearchesAllowed, sit alongside them.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

using Daldalio.Adaxes.Interop.Adsi.Criteria;

namespace Daldalio.Adaxes.Interop.Adsi.Search
{
    [ComVisible(true)]  
	[Guid("3D86CC3B-957C-41B7-93AD-229556B4D426")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmDirectorySearchAggregator 
	{
        bool TrackDuplicates { get; set; }

        bool SimultaneousSearchesAllowed { get; set; }

		void Add([MarshalAs(UnmanagedType.IUnknown)]object searcherArg);
	
		[return: MarshalAs(UnmanagedType.IUnknown)]
		object GetResult();
	}
}
