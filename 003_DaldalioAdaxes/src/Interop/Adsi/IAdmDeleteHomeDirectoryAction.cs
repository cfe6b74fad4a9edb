using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that deletes a home directory.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmDeleteHomeDirectoryAction : IAdmAction
	{
		ADM_USERHOMEDIRECTORYDELETECONDITION_ENUM DeleteCondition { get; set; }
	}
}
