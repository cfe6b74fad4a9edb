/*
 * Bit flags for escaping attribute values; members combine with bitwise OR.
 */
using System;

namespace Daldalio.Adaxes.Ldap
{
    [Flags]
    public enum EscapeAttributeValueOptions
    {
        None                    = 0,
        AlwaysEscapeNumberSign  = 0x00000001,
    }
}
