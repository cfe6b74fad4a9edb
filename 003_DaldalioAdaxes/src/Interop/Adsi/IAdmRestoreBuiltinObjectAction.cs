using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that restores a built-in object.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmRestoreBuiltinObjectAction : IAdmAction
	{
		string BuiltinObjectPath { get; set; }
	}
}
