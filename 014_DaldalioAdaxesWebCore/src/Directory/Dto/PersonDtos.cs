/*
 * Person-type DTOs. DirectoryPersonDto adds an optional thumbnail photo and leaves the type name
 * and code to its callers. DirectoryUserDto fixes the code to User, defaults the type name to
 * "user" and adds account and password status. ManagedServiceAccountDto derives directly from the
 * base object DTO and carries the same two status fields.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.Directory.Dto
{
    public class DirectoryPersonDto : DirectoryObjectDto
    {
        /// <summary>
        /// Left out of the JSON when null, so objects without a photo send no image field.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public byte[] ThumbnailPhoto { get; set; }

        public DirectoryPersonDto(Guid guid, string dn,
          string objectType,
          DirectoryObjectTypeCode objectTypeCode)
          : base(guid, dn, objectType, objectTypeCode)
        {

        }
    }

    public class DirectoryUserDto : DirectoryPersonDto
    {
        public DirectoryAccountStatusDto AccountStatus { get; set; }

        public DirectoryPasswordStatusDto PasswordStatus { get; set; }

        public DirectoryUserDto(Guid guid, string dn, string objectType = "user")
          : base(guid, dn, objectType, DirectoryObjectTypeCode.User)
        {
        }
    }



    public class ManagedServiceAccountDto : DirectoryObjectDto
    {
        public DirectoryAccountStatusDto AccountStatus { get; set; }

        public DirectoryPasswordStatusDto PasswordStatus { get; set; }

        public ManagedServiceAccountDto(Guid guid, string dn, string objectType)
          : base(guid, dn, objectType, DirectoryObjectTypeCode.ManagedServiceAccount)
        {
        }
    }
}
