using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that changes a password, given the old one.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmChangePasswordAction : IAdmAction
	{
		string OldPassword { get; set; }
	}
}
