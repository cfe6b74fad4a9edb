/*
 * System mailbox DTO whose constructors all pass the SystemMailbox type code to
 * DirectoryMailboxDto; the parameterless one passes a null object type.
 */
using System;

namespace Daldalio.Adaxes.Models.Directory
{
    public class DirectorySystemMailboxDto : DirectoryMailboxDto
    {
        public DirectorySystemMailboxDto() : this(null) { }

        public DirectorySystemMailboxDto(string objectType) : base(objectType, DirectoryObjectTypeCode.SystemMailbox) { }

        public DirectorySystemMailboxDto(Guid guid, string dn, string objectType) : base(guid, dn, objectType, DirectoryObjectTypeCode.SystemMailbox) { }
    }
}
