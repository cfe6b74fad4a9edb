/*
 * A directory computer object: the base DTO is fixed to object type "computer" and type code
 * Computer, and this class adds the computer type and the account and password status.
 */
using System;

namespace Daldalio.Adaxes.Models.Directory
{
    public class DirectoryComputerDto : DirectoryObjectDto
    {
        public DirectoryComputerType ComputerType { get; set; }

        public DirectoryAccountStatusDto AccountStatus { get; set; }
        public DirectoryPasswordStatusDto PasswordStatus { get; set; }

        public DirectoryComputerDto(Guid guid, string dn)
            : base(guid, dn, "computer", DirectoryObjectTypeCode.Computer) { }
    }
}
