/*
 * Adds ResolveUsername, which takes a username and password and returns the user's identity as
 * IAdmUserInfo.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
    [ComVisible(true)]  
	[Guid("D8380EAE-F192-4988-842F-A77A2E72409F")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmUsernameOps3 : IAdmUsernameOps2
	{
		IAdmUserInfo ResolveUsername(string usernameArg, string passwordArg);
	}
}
