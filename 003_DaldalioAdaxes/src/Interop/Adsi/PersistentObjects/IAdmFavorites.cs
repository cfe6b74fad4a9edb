/*
 * Represents the favorites root: a settable root container, FetchProperties, which takes the
 * wanted properties as a VARIANT and returns a status, and SetInfo.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	[ComVisible(true)]
	[Guid("43FD7C03-6911-459a-B9A1-5EFDB259718C")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmFavorites
	{
		#region Public Properties

		IAdmFavoriteObjectContainer RootContainer { get; set; }
		
		#endregion

		#region Public Methods

		/// <summary>
		/// The container is passed by ref, so the call may hand back a different container than the
		/// one passed in.
		/// </summary>
		ADM_FETCHPROPERTIESSTATUS_ENUM FetchProperties(
			[In,Out] ref IAdmFavoriteObjectContainer favoriteContainer,
			[MarshalAs(UnmanagedType.Struct)]  object propertiesToFetch);

		void SetInfo();

		#endregion	
	}
}
