using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that resets multi-factor authentication.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmResetMfaAction : IAdmAction
	{
		ADM_TOTPENROLLMENTAPPLICATION_ENUM[] Applications { get; set; }
	}
}
