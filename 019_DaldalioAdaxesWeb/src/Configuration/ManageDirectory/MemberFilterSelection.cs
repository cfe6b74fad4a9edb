/*
 * Combinable flags 1, 2 and 4; Selected | Ldap is 6.
 */
using System;

namespace Daldalio.Adaxes.Web.Configuration.ManageDirectory
{
	#region MemberFilterSelection

	[Flags]
	public enum MemberFilterSelection
	{
		None	= 0,
		Unknown	= 1 << 0,
		Selected= 1 << 1,
		Ldap	= 1 << 2
	}

	#endregion
}
