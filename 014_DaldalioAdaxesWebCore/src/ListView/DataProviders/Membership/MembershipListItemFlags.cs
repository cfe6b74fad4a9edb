/*
 * Bit flags for membership items; Indirect together with IsRemoved is 1 | 4 = 5.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership
{
	using System;

	[Flags]
	public enum MembershipListItemFlags
	{
		None      = 0,
		Indirect  = 1 << 0,
		Primary   = 1 << 1,
		IsRemoved = 1 << 2
	}
}
