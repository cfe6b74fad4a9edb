/*
 * Adds a read-only string id, a settable LastContainerId, and Dry, which returns another instance
 * of this extended container type.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
	[ComVisible(true)]
	[Guid("6B7C6D56-C427-4E20-BF7D-D151241B38AB")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmFavoriteObjectContainer2 : IAdmFavoriteObjectContainer
	{
		string Id { get; }

		string LastContainerId { get; set; }

		IAdmFavoriteObjectContainer2 Dry();
	}
}
