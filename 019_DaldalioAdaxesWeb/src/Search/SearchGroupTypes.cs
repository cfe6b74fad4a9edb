/*
 * Flag set of group kinds to search; Both equals Security | Distribution (0x01 | 0x02 = 0x03).
 */
using System;

namespace Daldalio.Adaxes.Web.Search
{
    [Flags]
    public enum SearchGroupTypes
    {
        None = 0x00,
        Security = 0x01,
        Distribution = 0x02,
        Both = 0x03,
    }
}
