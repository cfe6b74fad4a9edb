/*
 * Represents one favorite entry: an id held as a VARIANT, a name, and the search result stored for
 * the object.
 */
using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	[ComVisible(true)]
	[Guid("60CE806E-9E0E-455e-915C-BEEF5B49E160")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmFavoriteObject
	{
		#region Public Properties

		object Id { [return: MarshalAs(UnmanagedType.Struct)] get; [param: MarshalAs(UnmanagedType.Struct)] set; }

		string Name { get; set; }

		IAdmSearchResult SearchResult { get; set; }

		#endregion
	}
}
