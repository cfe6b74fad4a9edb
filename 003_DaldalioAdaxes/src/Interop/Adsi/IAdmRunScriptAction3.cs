using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Adds copying the script's local data from another storage.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmRunScriptAction3 : IAdmRunScriptAction2
	{
		/// <summary>
		/// Copies the local data of the script from the storage with the given identifier.
		/// </summary>
		void CopyDataFromLocalStorageId(string storageId);

		void PingIAdmRunScriptAction3();
	}
}
