/*
 * Flag values for a directory schema property; each is a distinct power of two, so values combine
 * with bitwise OR.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Dto
{
    using System;

    [Flags]
    public enum DirectorySchemaPropertyOptions
    {
        None = 0,
        MultiValued = 1,
        CanRead = 2,
        CanWrite = 4,
        CanWriteOnCreate = 8,
        VisibleByDefault = 16,
        CanBeColumn = 32,
        SingleLinedOnly = 64,
        MultiLined = 128
    }
}
