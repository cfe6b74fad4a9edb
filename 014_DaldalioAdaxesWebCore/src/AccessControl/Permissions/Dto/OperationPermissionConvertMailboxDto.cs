/*
 * Tags the permission as "convertMailbox" in the base type and keeps the given array of allowed
 * mailbox conversion types unchanged.
 */
using Daldalio.Adaxes.Models.Directory.Exchange;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Permissions.Dto
{
    public class OperationPermissionConvertMailboxDto : OperationPermissionDto
    {
        public ConvertMailboxType[] AllowedTypes { get; }

        public OperationPermissionConvertMailboxDto(ConvertMailboxType[] allowedTypes)
            : base("convertMailbox")
        {
            AllowedTypes = allowedTypes;
        }
    }
}
