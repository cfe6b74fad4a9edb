/*
 * A person DTO for mailboxes that adds the account and password status. Its type code comes from
 * the caller, so derived types such as linked mailboxes pass in their own.
 */
using System;

namespace Daldalio.Adaxes.Models.Directory
{
    public class DirectoryMailboxDto : DirectoryPersonDto
    {
        public DirectoryAccountStatusDto AccountStatus { get; set; }
        public DirectoryPasswordStatusDto PasswordStatus { get; set; }

        public DirectoryMailboxDto(string objectType, DirectoryObjectTypeCode objectTypeCode)
            : base(objectType, objectTypeCode) { }

        public DirectoryMailboxDto(Guid guid, string dn, string objectType, DirectoryObjectTypeCode objectTypeCode)
            : base(guid, dn, objectType, objectTypeCode) { }
    }
}
