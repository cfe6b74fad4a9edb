/*
 * Adds ChangeUserPasswordEx2, which takes ChangeUserPasswordEx's arguments plus a security answer
 * template and the user's answer. These two are inserted before the old and new passwords, so
 * callers must keep that positional order.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
    [ComVisible(true)]  
	[Guid("F6B11876-CFD7-498F-8A3F-4340ADAE5A33")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmChangePasswordOps3 : IAdmChangePasswordOps2
	{
		void ChangeUserPasswordEx2(
			string usernameArg, 
			string defaultDomainArg,
			string[] usernamePropertiesArg,
			string securityAnswerTemplateArg,
			string securityUserAnswerArg,
			string oldPassword, 
			string newPassword);

        void PingIAdmChangePasswordOps3();
    }
}
