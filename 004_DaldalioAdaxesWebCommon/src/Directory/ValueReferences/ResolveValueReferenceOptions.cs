/*
 * Flag options for resolving value references; None is 0, and ThrowIfEmptyResult |
 * EncodeForLdapFilter combines to 0x3.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory.ValueReferences
{
    [Flags]
    public enum ResolveValueReferenceOptions
    {
        None                    = 0x0,
        ThrowIfEmptyResult      = 0x1,
        EncodeForLdapFilter     = 0x2
    }
}
