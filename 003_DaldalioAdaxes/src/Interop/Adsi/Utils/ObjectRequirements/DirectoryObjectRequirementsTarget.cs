/*
 * A COM-visible list of what an object requirement applies to: a property value, Members,
 * MemberOf, several Exchange delivery, calendar, delegation, approval and booking settings, or a
 * naming context. Unknown is zero, so a default value maps to it.
 */
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Utils.ObjectRequirements
{
	[ComVisible(true)]
    public enum DirectoryObjectRequirementsTarget
	{
		Unknown = 0,
		PropertyValue = 1,
		Members = 2,
		MemberOf = 3,
        ExchangeDeliveryOptionsForwardTo = 4,
        ExchangeDeliveryRestrictionsSender = 5,
        ExchangeCalendarPermissions = 6,
        ExchangeDelegationSendAs = 7,
        ExchangeDelegationSendOnBehalf = 8,
        ExchangeDelegationMailboxRights = 9,
        ExchangeMessageApprovalModerator = 10,
        ExchangeMessageApprovalSender = 11,
        ExchangeBookingDelegates = 12,
        ExchangeBookingDelegatesPolicyUsers = 13,
        NamingContext = 14
    }
}
