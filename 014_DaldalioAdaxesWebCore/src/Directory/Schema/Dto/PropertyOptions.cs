/*
 * Combinable bit flags describing a schema property; for example MultiValued | CanRead | CanWrite
 * is 1 + 2 + 4 = 7.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Dto
{
    [Flags]
    public enum PropertyOptions
    {
        None = 0,
        MultiValued = 1 << 0,
        CanRead = 1 << 1,
        CanWrite = 1 << 2,
        CanWriteOnCreate = 1 << 3,
        VisibleByDefault = 1 << 4,
        CanBeColumn = 1 << 5,
        SingleLinedOnly = 1 << 6,
        MultiLined = 1 << 7,
    }
}
