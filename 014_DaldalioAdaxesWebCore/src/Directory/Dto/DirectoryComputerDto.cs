/*
 * DTO for a computer object, with the type name fixed to "computer" and the code to Computer,
 * adding computer type, account status and password status.
 */
using System;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.Directory.Dto
{
    public class DirectoryComputerDto : DirectoryObjectDto
    {
        public DirectoryComputerType ComputerType { get; set; }

        public DirectoryAccountStatusDto AccountStatus { get; set; }
        public DirectoryPasswordStatusDto PasswordStatus { get; set; }

        public DirectoryComputerDto(Guid guid, string dn)
            : base(guid, dn, "computer", DirectoryObjectTypeCode.Computer)
        {
        }
    }
}
