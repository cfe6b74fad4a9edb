/*
 * Works out, for one directory object, which operations the current user may perform on it in the
 * web interface. Most entries need two things: a host application setting that allows the
 * operation, and evidence from the object's own allowed operations, such as a writable property, a
 * granted extended right or a permitted Exchange operation. Some entries also carry a payload: the
 * mailbox types a mailbox can be converted to, the object types that can be created, or custom
 * command ids. Helper methods add the reset password, modify-property, advanced user and approval
 * request entries at fixed points in the sequence.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.AccessControl.Permissions.Dto;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Permissions.Api
{
    public partial class GetPermissionsRequestHandler
    {
        /// <summary>
        /// The per-object form of GetPermissionsAggregatedRequestHandler: each entry needs both the
        /// host application setting and the right on this object. Copying and adding the object
        /// to groups depend on rights elsewhere, so they are read from the aggregated operations.
        /// </summary>
        public async Task<OperationPermissionDto[]> Handle(GetPermissionsRequest<OperationPermissionDto[]> request, CancellationToken cancellationToken)
        {
            // The object is fetched first because its class drives the group, copy and approval
            // request checks below.
            var directoryObj = await GetDirectoryObjectAsync(request.DirectoryObject);
            // Every later per-object check reads this one snapshot of allowed operations.
            var allowedOps = await directoryObj.As<IDirectoryObjectAllowedOpsProvider>().GetAllowedOperations();
            var hostAppSettings = Context.HostAppOperationsSettings;

            // A null collection becomes an empty set, so Contains returns false instead of
            // throwing. Property names are matched case-insensitively, so "Member" still matches
            // "member".
            var allowedProperties = new HashSet<string>(allowedOps.PropertiesAllowedToModify ?? [], StringComparer.OrdinalIgnoreCase);
            var grantedExtendedRights = new HashSet<Guid>(allowedOps.GrantedExtendedRights ?? []);
            var exchangeOperations = new HashSet<ADM_EXCHANGEOPS_ENUM>(allowedOps.ExchangeAllowedOperations ?? []);
            // Entries are appended in the order of the checks below, so that order is the order of
            // the returned array.
            var result = new List<OperationPermissionDto>();

            // Each Exchange entry needs both its host setting and its own Exchange operation in
            // the allowed set.
            if (hostAppSettings.CreateMailbox.IsAllowed && exchangeOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CREATE_MAILBOX))
            {
                result.Add(new OperationPermissionDto(OperationPermissionDto.CreateMailbox));
            }

            if (hostAppSettings.MoveMailbox.IsAllowed && exchangeOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MOVE_MAILBOX))
            {
                result.Add(new OperationPermissionDto(OperationPermissionDto.MoveMailbox));
            }

            // Deleting an email address maps to the mail-disable operation, and enabling one maps
            // to mail-enable.
            if (hostAppSettings.DeleteEmailAddress.IsAllowed && exchangeOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILDISABLE))
            {
                result.Add(new OperationPermissionDto(OperationPermissionDto.DeleteEmailAddress));
            }

            if (hostAppSettings.DeleteMailbox.IsAllowed && exchangeOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_DELETE_MAILBOX))
            {
                result.Add(new OperationPermissionDto(OperationPermissionDto.DeleteMailbox));
            }

            if (hostAppSettings.EnableEmailAddress.IsAllowed && exchangeOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILENABLE))
            {
                result.Add(new OperationPermissionDto(OperationPermissionDto.EnableEmailAddress));
            }

            // As in the aggregated operations, any Exchange operation other than creating or
            // deleting the mailbox counts as a property change.
            if (hostAppSettings.ExchangeProperties.IsAllowed && exchangeOperations.Any(op =>
                op != ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_CREATE_MAILBOX && op != ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_DELETE_MAILBOX))
            {
                result.Add(new OperationPermissionDto(OperationPermissionDto.ModifyExchangeProperties));
            }

            if (hostAppSettings.ConvertMailbox.IsAllowed)
            {
                // A mailbox type is kept only when ToExchangeOperation yields a value, because the
                // type pattern fails on null, and that operation is allowed. For example, if the
                // host allows two types and only one maps to an allowed operation, the entry
                // carries that one type. If none qualify, no entry is added.
                var allowedConvertTypes = hostAppSettings.ConvertMailbox.GetAllowedTypes().Where(mailboxType =>
                    AllowedOperationsExtensions.ToExchangeOperation(mailboxType) is ADM_EXCHANGEOPS_ENUM op && exchangeOperations.Contains(op)).ToArray();
                if (allowedConvertTypes.Length > 0)
                {
                    result.Add(new OperationPermissionConvertMailboxDto(allowedConvertTypes));
                }
            }

            // Either member setting enables both checks. ModifyMembers needs the object itself to
            // be a group whose member property is writable, with the class compared
            // case-insensitively. ModifyMembership asks whether any group's members may be
            // changed.
            if (hostAppSettings.AddMember.IsAllowed || hostAppSettings.RemoveMember.IsAllowed)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(directoryObj.Class, "group") && allowedProperties.Contains("member"))
                {
                    result.Add(new OperationPermissionDto(OperationPermissionDto.ModifyMembers));
                }

                if (GetAggregateAllowedOperations().CanPropertyOfObjectTypeBeModified("group", "member"))
                {
                    result.Add(new OperationPermissionDto(OperationPermissionDto.ModifyMembership));
                }
            }

            // Enabling and disabling both come down to writing userAccountControl, so one writable
            // property covers either setting.
            if ((hostAppSettings.DisableAccount.IsAllowed || hostAppSettings.EnableAccount.IsAllowed) && allowedProperties.Contains("userAccountControl"))
            {
                result.Add(new OperationPermissionDto(OperationPermissionDto.ModifyAccountStatus));
            }

            // The helper is called at this point so that reset password lands between account
            // status and change password.
            AddResetPasswordOperation(result, hostAppSettings, grantedExtendedRights, allowedProperties);

            if (hostAppSettings.ChangePassword.IsAllowed && grantedExtendedRights.Contains(ExtendedRights.UserChangePassword))
            {
                result.Add(new OperationPermissionDto(OperationPermissionDto.ChangePassword));
            }

            // Unlocking requires write access to lockoutTime rather than an extended right.
            if (hostAppSettings.UnlockAccount.IsAllowed && allowedProperties.Contains("lockoutTime"))
            {
                result.Add(new OperationPermissionDto(OperationPermissionDto.UnlockAccount));
            }

            if (hostAppSettings.ResetAccount.IsAllowed && grantedExtendedRights.Contains(ExtendedRights.UserForceChangePassword))
            {
                result.Add(new OperationPermissionDto(OperationPermissionDto.ResetAccount));
            }

            if (hostAppSettings.ResetMfa.IsAllowed && grantedExtendedRights.Contains(ExtendedRights.ResetMultifactorAuthentication))
            {
                result.Add(new OperationPermissionDto(OperationPermissionDto.ResetMultifactorAuthentication));
            }

            if (hostAppSettings.Move.IsAllowed && allowedOps.CanBeMoved)
            {
                result.Add(new OperationPermissionDto(OperationPermissionDto.Move));
            }

            if (hostAppSettings.SendSms.IsAllowed && grantedExtendedRights.Contains(ExtendedRights.SendSms))
            {
                result.Add(new OperationPermissionDto(OperationPermissionDto.SendSms));
            }

            // A copy is a new object of the same type, created wherever the user may create it.
            if (hostAppSettings.Copy.IsAllowed && GetAggregateAllowedOperations().CanObjectOfTypeBeCreated(directoryObj.Class))
            {
                result.Add(new OperationPermissionDto(OperationPermissionDto.CopyObject));
            }

            if (hostAppSettings.Create.IsAllowed)
            {
                // Creatable types from the object are filtered through the host setting's
                // IsAllowedFor; a null list counts as empty, and the entry is omitted when nothing
                // remains.
                string[] creatableTypes = (allowedOps.ObjectTypesAllowedToCreate ?? []).Where(hostAppSettings.Create.IsAllowedFor).ToArray();
                if (creatableTypes.Length > 0)
                {
                    result.Add(new OperationPermissionCreateObjectDto(creatableTypes));
                }
            }

            // Either form of deletion is enough to offer the delete operation.
            if (hostAppSettings.Delete.IsAllowed && (allowedOps.CanBeDeletedAsLeaf || allowedOps.CanBeDeletedAsSubtree))
            {
                result.Add(new OperationPermissionDto(OperationPermissionDto.DeleteObject));
            }

            // When the list is null, ?.Length yields null and the comparison is false, so no entry
            // is added.
            if (hostAppSettings.RestoreDeletedObjects.IsAllowed && allowedOps.ObjectTypesAllowedToRestore?.Length > 0)
            {
                result.Add(new OperationPermissionDto(OperationPermissionDto.RestoreDeletedObject));
            }

            if (hostAppSettings.Modify.IsAllowed)
            {
                // The helper may return null, in which case nothing is added; it is also told
                // whether the object can be renamed.
                var modifyProperties = CreatePermissionModifyProperties(directoryObj, allowedProperties, allowedOps.CanBeRenamed);
                if (modifyProperties != null)
                {
                    result.Add(modifyProperties);
                }

                if (allowedOps.CanBeRenamed)
                {
                    result.Add(new OperationPermissionDto(OperationPermissionDto.Rename));
                }
            }

            // Advanced user parameters are checked outside the Modify block, so they do not depend
            // on that setting.
            AddModifyUserAdvancedParams(result, hostAppSettings, allowedProperties);

            if (hostAppSettings.ExecuteCustomCommand.IsAllowed)
            {
                // When the host setting names no commands, every custom command from the
                // configuration becomes a candidate.
                var customCommandIds = hostAppSettings.ExecuteCustomCommand.GetAllowedCustomCommands()
                    ?? configurationQueries.GetCustomCommandsInfo(true).Select(c => c.Id).ToArray();
                // The ExecuteAllCustomCommands right admits every candidate; otherwise a command's
                // id must itself be a granted right. For example, candidates {A, B, A} with only A
                // granted produce [A].
                var commandIds = customCommandIds.Where(c => grantedExtendedRights.Contains(ExtendedRights.ExecuteAllCustomCommands)
                    || grantedExtendedRights.Contains(c)).Distinct().ToArray();
                if (commandIds.Length > 0)
                {
                    result.Add(new OperationPermissionCustomCommandDto(commandIds));
                }
            }

            if (hostAppSettings.ApprovalsEnabled && StringComparer.OrdinalIgnoreCase.Equals(directoryObj.Class, ObjectClassNames.AdmApprovalRequest))
            {
                // The object is fetched again through the approval request interface, and only
                // when approvals are enabled and the class matches.
                var approvalRequest = await GetDirectoryObjectAsync<AdaxesConfiguration.ApprovalRequests.IApprovalRequest>(request.DirectoryObject);
                await AddOperationsForApprovalRequests(approvalRequest, allowedProperties, result);
            }

            // If nothing is permitted, the result is an empty array, not null.
            return result.ToArray();
        }
    }
}
