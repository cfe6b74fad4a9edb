/*
 * Bit flags for a membership list item; they combine, so Indirect plus IsRemoved is 5.
 */
using System;

namespace Daldalio.Adaxes.Web.App.Directory.ListView.Membership
{
    [Flags]
    public enum MembershipListItemFlags : int
    {
        None = 0,
        Indirect = 1,
        Primary = 2,
        IsRemoved = 4
    }
}
