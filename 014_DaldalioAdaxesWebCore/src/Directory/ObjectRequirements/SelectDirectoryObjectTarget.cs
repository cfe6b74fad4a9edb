/*
 * Names each context in which directory objects are picked, from general lookup, containers,
 * property values and group membership to Exchange delivery, delegation, moderation and booking
 * settings.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.ObjectRequirements
{
    /// <summary>
    /// Indicates the purpose for which directory objects are selected.
    /// </summary>
    public enum SelectDirectoryObjectTarget
    {
        /// <summary>
        /// Default is the first member, so an uninitialized field of this type holds it.
        /// </summary>
        Default,
        Containers,
        PropertyValue,
        Members,
        MemberOf,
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
        ObjectForAction,
        GroupsToRemoveFrom
    }
}
