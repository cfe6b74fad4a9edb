/*
 * Public folder mailbox DTO whose constructors all pass the PublicFolderMailbox type code to
 * DirectoryMailboxDto; the parameterless one passes a null object type.
 */
using System;

namespace Daldalio.Adaxes.Models.Directory
{
    public class DirectoryPublicFolderMailboxDto : DirectoryMailboxDto
    {
        public DirectoryPublicFolderMailboxDto() : this(null) { }

        public DirectoryPublicFolderMailboxDto(string objectType) : base(objectType, DirectoryObjectTypeCode.PublicFolderMailbox) { }

        public DirectoryPublicFolderMailboxDto(Guid guid, string dn, string objectType) : base(guid, dn, objectType, DirectoryObjectTypeCode.PublicFolderMailbox) { }
    }
}
