/*
 * Extends IAdmChangePasswordOps with ChangeUserPasswordEx, which adds a default domain and an
 * array of username properties before the passwords. It also has a parameterless
 * PingIAdmChangePasswordOps2 member.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
    [ComVisible(true)]  
	[Guid("8FCA294C-9B4F-4C1D-B4FD-847B2A333BA9")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmChangePasswordOps2 : IAdmChangePasswordOps
    {
		void ChangeUserPasswordEx( 
			string usernameArg, 
			string defaultDomainArg,
			string[] usernamePropertiesArg, 
			string oldPassword, 
			string newPassword);

        void PingIAdmChangePasswordOps2();
    }
}
