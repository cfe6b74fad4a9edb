using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Gives the outcome of the last operation performed through the object.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmLastOperationOps
	{
		/// <summary>
		/// Returns the outcome of the last operation: its name, whether it succeeded and its execution log.
		/// </summary>
		IAdmOperationInfo GetLastOperationInfo();
	}
}
