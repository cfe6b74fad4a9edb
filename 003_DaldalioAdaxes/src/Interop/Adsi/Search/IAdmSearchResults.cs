using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Search
{
	/// <summary>
	/// A collection of search results handed to an action.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmSearchResults
	{
		/// <summary>
		/// Removes all search results from the collection.
		/// </summary>
		void Clear();
	}
}
