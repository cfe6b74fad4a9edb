/*
 * GetDomainToResolveUserName returns a domain string for a username. VerifyCredentials takes a
 * username and password pair and returns nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
    [ComVisible(true)]  
	[Guid("E721FEF0-26D9-4AEE-9A5E-7DA9826CFFF7")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmUsernameOps
	{
		string GetDomainToResolveUserName(string usernameArg);
	
		void VerifyCredentials(string usernameArg, string passwordArg);
	}
}
