/*
 * The base COM-visible dual interface for a password change, taking the username, old password and
 * new password as strings.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
    [ComVisible(true)]  
	[Guid("F5D10AF4-F6A4-4141-BDBA-1C1326ABA775")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmChangePasswordOps
    {
		void ChangeUserPassword(string usernameArg,  string oldPassword, string newPassword);
    }
}
