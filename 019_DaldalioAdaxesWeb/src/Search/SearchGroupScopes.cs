/*
 * Flag set of group scopes to search; values combine bitwise, and None sets no bit.
 */
using System;

namespace Daldalio.Adaxes.Web.Search
{
    [Flags]
    public enum SearchGroupScopes
    {
        None = 0x00,
        Local = 0x01,
        Global = 0x02,
        Universal = 0x04
    }
}
