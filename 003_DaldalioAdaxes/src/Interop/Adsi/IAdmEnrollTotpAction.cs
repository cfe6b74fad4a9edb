using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
	/// <summary>
	/// Represents the action that enrolls a user in an authenticator application.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmEnrollTotpAction : IAdmAction
	{
		ADM_TOTPENROLLMENTAPPLICATION_ENUM Application { get; set; }

		string SecretKey { get; set; }

		string OneTimePassword { get; set; }
	}
}
