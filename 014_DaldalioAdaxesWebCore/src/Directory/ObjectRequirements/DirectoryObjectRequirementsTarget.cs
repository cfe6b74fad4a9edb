/*
 * Identifies the action or picker context for which directory object requirements are evaluated,
 * such as selecting a container, filling Exchange delegation and booking lists, or running object
 * actions like reset password, delete or convert mailbox.
 */
using Microsoft.AspNetCore.Http;


namespace Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements
{
    public enum DirectoryObjectRequirementsTarget
    {
        /// <summary>
        /// Unknown is 0, so an unset value maps to it.
        /// </summary>
        Unknown,
        SelectContainer,
        PropertyValue,
        /// <summary>
        /// Members marked deprecated stay in place because values are implicit and sequential;
        /// removing one would shift the number of every member after it.
        /// </summary>
        AddMembers, // DEPRECATED
        AddToGroup,
        ExchangeDeliveryOptionsForwardTo,
        ExchangeDeliveryRestrictionsSender,
        ExchangeCalendarPermissions,
        ExchangeDelegationSendAs,
        ExchangeDelegationSendOnBehalf,
        ExchangeDelegationMailboxRights,
        ExchangeMessageApprovalModerator,
        ExchangeMessageApprovalSender,
        ExchangeBookingDelegates,
        ExchangeBookingDelegatesPolicyUsers,
        CreateObjectLocation, // DEPRECATED
        ModifyObject, 
        CopyObject, // DEPRECATED
        CopyObjectLocation, // DEPRECATED
        ViewObject,
        ResetPassword,
        EnableAccount,
        DisableAccount,
        EnableDisableAccount,
        UnlockAccount,
        MoveObject, // DEPRECATED
        MoveObjectLocation, // DEPRECATED
        AddToGroupMember,
        RemoveFromGroupMember,
        RemoveFromGroup,
        ManageGroupMembers,
        DeleteObject,
        CreateExchangeMailbox,
        EditExchangeProperties,
        MoveExchangeMailbox,
        EditMicrosoft365Properties,
        SendSms,
        ExecuteCustomCommand,
        RestoreDeletedObject,
        ConvertMailbox,
        ResetMfa,
        SelectObjectParams,
        RemoveMembers,
        RestoreDeletedLocation,
        Approvers,
        Reports,
        MembershipRuleSelectGroup,
        ActivityScopeAssignee,
        ActivityScopeAppliesTo,
        AdaxesServiceAdmin, // DEPRECATED
        /// <summary>
        /// Adding a member anywhere but the end would renumber the members that follow it.
        /// </summary>
        ParentSecurityRoles,
    }
}
