using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that processes search results.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmProcessSearchResultsAction : IAdmAction
	{
		/// <summary>
		/// Gets the search results the action processes.
		/// </summary>
		IAdmSearchResults Results { get; }
	}
}
