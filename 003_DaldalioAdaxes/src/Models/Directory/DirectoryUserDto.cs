/*
 * User DTO that adds account and password status. Both constructors pass the User type code, with
 * the object type being "user" unless another is given.
 */
using System;

namespace Daldalio.Adaxes.Models.Directory
{
    public class DirectoryUserDto : DirectoryPersonDto
    {
        public DirectoryAccountStatusDto AccountStatus { get; set; }
        public DirectoryPasswordStatusDto PasswordStatus { get; set; }

        public DirectoryUserDto() : base("user", DirectoryObjectTypeCode.User) { }

        public DirectoryUserDto(Guid guid, string dn, string objectType = "user") : base(guid, dn, objectType, DirectoryObjectTypeCode.User) { }
    }
}
