/*
 * Adds a ResolveUsername overload that takes an IAdmLogonSession instead of a username and
 * password, plus PingIAdmUsernameOps5.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
    [ComVisible(true)]  
	[Guid("2F58B8EA-3B0B-47AE-9526-98BC301B8975")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmUsernameOps5 : IAdmUsernameOps4
	{
		IAdmUserInfo ResolveUsername(IAdmLogonSession admLogonSession);

		void PingIAdmUsernameOps5();
	}
}
