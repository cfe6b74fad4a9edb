using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
	/// <summary>
	/// Represents the action that sets the password self-service enrollment of a user.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IAdmSetPasswordSelfServiceEnrollmentInfoAction : IAdmAction
	{
		IAdmPasswordSelfServiceEnrollmentInfo EnrollmentInfo { get; set; }
	}
}
