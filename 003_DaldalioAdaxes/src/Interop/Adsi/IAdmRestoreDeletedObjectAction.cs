using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that restores a deleted object.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	[Guid("C1AAD6B4-5A77-477E-9E97-4633941EE619")]
	public interface IAdmRestoreDeletedObjectAction : IAdmAction
	{
		/// <summary>
		/// The container to restore the object to; null restores it to its last known parent.
		/// </summary>
		IADsContainer TargetContainer { get; set; }

		/// <summary>
		/// The name of the restored object; null keeps the name it had.
		/// </summary>
		string NewName { get; set; }

		bool RestoreChildObjects { get; set; }
	}
}
