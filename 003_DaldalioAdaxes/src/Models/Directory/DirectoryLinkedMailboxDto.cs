/*
 * A linked mailbox: a mailbox DTO fixed to type code LinkedMailbox, with the object type given by
 * the caller.
 */
using System;

namespace Daldalio.Adaxes.Models.Directory
{
    public class DirectoryLinkedMailboxDto : DirectoryMailboxDto
    {
        public DirectoryLinkedMailboxDto(Guid guid, string dn, string objectType) : base(guid, dn, objectType, DirectoryObjectTypeCode.LinkedMailbox) { }
    }
}
