/*
 * Adds VerifyCredentialsEx, which takes a default domain and username properties along with the
 * credentials. It hands back a normalized username through an out parameter, and the interface
 * also has PingIAdmUsernameOps2.
 */
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
    [ComVisible(true)]  
	[Guid("742828D7-A82C-4DA9-9B2D-E9572AFEC3BF")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmUsernameOps2 : IAdmUsernameOps
	{
		void VerifyCredentialsEx(
			string usernameArg, 
			string passwordArg,
			string defaultDomainArg,
			string[] usernamePropertiesArg,
			out string normalizedUserNameArg);
	
		void PingIAdmUsernameOps2();
	}
}
