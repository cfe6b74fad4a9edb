/*
 * Adds VerifyCredentialsEx2, which takes VerifyCredentialsEx's arguments with a security answer
 * template and the user's answer inserted before the out normalized username. It also has
 * PingIAdmUsernameOps4.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
    [ComVisible(true)]  
	[Guid("4F1F9844-2E7A-4E58-9A25-F9E1B93AB92F")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmUsernameOps4 : IAdmUsernameOps3
	{
		void VerifyCredentialsEx2(
			string usernameArg, 
			string passwordArg,
			string defaultDomainArg,
			string[] usernamePropertiesArg,
			string securityAnswerTemplateArg,
			string securityUserAnswerArg,
			out string normalizedUserNameArg);
	
		void PingIAdmUsernameOps4();
	}
}
