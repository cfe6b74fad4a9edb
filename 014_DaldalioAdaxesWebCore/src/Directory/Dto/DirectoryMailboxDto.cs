/*
 * Person DTO whose type name and code are chosen by the caller, adding an account status to the
 * person fields.
 */
using System;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.Directory.Dto
{
    public class DirectoryMailboxDto : DirectoryPersonDto
    {
        public DirectoryAccountStatusDto AccountStatus { get; set; }

        public DirectoryMailboxDto(Guid guid, string dn,
            string objectType,
          DirectoryObjectTypeCode objectTypeCode)
          : base(guid, dn, objectType, objectTypeCode)
        {

        }
    }
}
