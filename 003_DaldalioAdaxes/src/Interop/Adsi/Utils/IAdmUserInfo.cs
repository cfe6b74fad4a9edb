/*
 * The read-only identity of a resolved user, with every member a string: ADs path, DN, Guid, Sid,
 * NtlmUsername, and implicit and explicit user principal names. Guid and Sid are strings, not
 * System.Guid or binary values.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
    [ComVisible(true)]  
	[Guid("204926E5-85B0-497E-AC59-A8AEBEA9C32D")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmUserInfo
	{
		string AdsPath
		{
			get;
		}

		string DN
		{
			get;
		}
		
		string Guid
		{
			get;
		}

		string Sid
		{
			get;
		}

		string NtlmUsername
		{
			get;
		}

		string ImplicitUserPrincipalName
		{
			get;
		}

		string ExplicitUserPrincipalName
		{
			get;
		}
			
	}
}
