/*
 * Extends IAdmUserInfo with an IsFromManagedDomain flag and GetTokenGroups, which returns the
 * groups as a string array.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
    [ComVisible(true)]  
	[Guid("E9223CE7-6916-4561-A894-EED3881F3D5C")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmUserInfo2 : IAdmUserInfo
	{
		bool IsFromManagedDomain
		{
			get;
		}

		string[] GetTokenGroups();
	}
}
