using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	/// <summary>
	/// Indexed list of favorites that can also be enumerated.
	/// </summary>
	[ComVisible(true)]
	[Guid("A5AD958F-32E4-47a1-AD3C-B0BE458A4EC0")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmFavoriteObjects : System.Collections.IEnumerable
	{
		int Count { get; }

		void Add(IAdmFavoriteObject favoriteObject);

		void Clear();

		/// <summary>
		/// Get instance of IAdmFavoriteObject in this list by its index.
		/// </summary>
		/// <param name="index">Index of IAdmFavoriteObject to return.</param>
		/// <returns>IAdmFavoriteObject with given index</returns>
		IAdmFavoriteObject GetItem(int index);

		/// <summary>
		/// Takes an index in the same positions that GetItem uses.
		/// </summary>
		void RemoveAt(int index);		
	}
}
