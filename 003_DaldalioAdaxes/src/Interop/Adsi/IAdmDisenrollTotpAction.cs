using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that disenrolls a user from authenticator applications.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmDisenrollTotpAction : IAdmAction
	{
		ADM_TOTPENROLLMENTAPPLICATION_ENUM[] Applications { get; set; }
	}
}
