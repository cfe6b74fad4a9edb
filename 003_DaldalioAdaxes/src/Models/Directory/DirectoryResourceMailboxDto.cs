/*
 * Resource mailbox DTO whose constructors all pass the ResourceMailbox type code to
 * DirectoryMailboxDto; the parameterless one passes a null object type.
 */
using System;

namespace Daldalio.Adaxes.Models.Directory
{
    public class DirectoryResourceMailboxDto : DirectoryMailboxDto
    {
        public DirectoryResourceMailboxDto() : this(null) { }

        public DirectoryResourceMailboxDto(string objectType) : base(objectType, DirectoryObjectTypeCode.ResourceMailbox) { }

        public DirectoryResourceMailboxDto(Guid guid, string dn, string objectType) : base(guid, dn, objectType, DirectoryObjectTypeCode.ResourceMailbox) { }
    }
}
