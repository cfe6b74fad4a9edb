/*
 * A contact object: a person DTO fixed to type code Contact, with the object type given by the
 * caller.
 */
using System;

namespace Daldalio.Adaxes.Models.Directory
{
    public class DirectoryContactDto : DirectoryPersonDto
    {
        public DirectoryContactDto(Guid guid, string dn, string objectType) : base(guid, dn, objectType, DirectoryObjectTypeCode.Contact) { }
    }
}
