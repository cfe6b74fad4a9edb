/*
 * Tags the permission as "customCommand" in the base type and keeps the given array of custom
 * command Guids unchanged.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Permissions.Dto
{
    public class OperationPermissionCustomCommandDto : OperationPermissionDto
    {
        public Guid[] CustomCommandsId { get; }

        public OperationPermissionCustomCommandDto(Guid[] customCommandsId)
            : base("customCommand")
        {
            CustomCommandsId = customCommandsId;
        }
    }
}
