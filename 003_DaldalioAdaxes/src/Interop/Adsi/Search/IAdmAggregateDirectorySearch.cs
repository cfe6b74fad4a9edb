using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Search
{
    /// <summary>
    /// Creates aggregators that combine several searchers into one result source.
    /// </summary>
    [ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmAggregateDirectorySearch
	{
        /// <summary>
        /// Creates an empty aggregator.
        /// </summary>
        /// <param name="trackDuplicatesArg">When true, an object found by more than one searcher is reported once.</param>
        IAdmDirectorySearchAggregator CreateAggregator(bool trackDuplicatesArg);

        void PingIAdmAggregateDirectorySearch();
	}
}
