using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that cancels the operation.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmCancelOperationAction : IAdmAction
	{
		string ReasonMessage { get; set; }
	}
}
