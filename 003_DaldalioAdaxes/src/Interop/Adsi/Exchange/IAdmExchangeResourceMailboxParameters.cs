/*
 * Extends the mail parameters with the settings of a resource mailbox: address book policy,
 * capacity, delegates, who may book or request in and out of policy, scheduling limits, and how
 * meeting requests are trimmed or altered. Every read-write setting other than the flags
 * themselves has a bool ending in ModificationEnabled, the same pattern the moderation interface
 * uses to mark whether a change to that setting is enabled. StorageDatabase and UsageInfo are
 * read-only and have no flag. As a dual interface, its vtable slots follow declaration order, so
 * members must not be reordered or inserted between others.
 */
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("384886FC-6225-47F5-A39C-8C99F949B3DF")]
    public interface IAdmExchangeResourceMailboxParameters
        : IAdmExchangeMailParameters
    {
        IAdmObjectReference AddressBookPolicy { get; set;}
        bool AddressBookPolicyModificationEnabled { get; set;}
        string StorageDatabase { get;}
        IAdmExchangeMailboxUsageInfo UsageInfo { get;}
        int ResourceCapacity { get;set;}
        bool ResourceCapacityModificationEnabled { get; set;}
        /// <summary>
        /// ResourceDelegates uses the same modification collection type as the moderation lists and
        /// carries its own flag.
        /// </summary>
        IAdmObjectReferenceModificationCollection ResourceDelegates { get;set;}
        bool ResourceDelegatesModificationEnabled { get;set;}
        bool ForwardRequestsToDelegates { get; set;}
        bool ForwardRequestsToDelegatesModificationEnabled { get;set;}
        /// <summary>
        /// Here the flag comes before its setting, unlike the other pairs; callers going through
        /// names are unaffected, but the order is part of the vtable layout and must stay as is.
        /// </summary>
        bool InPolicyRequestsProcessingModificationEnabled { get;set;}
        ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM InPolicyRequestsProcessingMode { get;set;}
        /// <summary>
        /// Each of the three policy lists (InPolicyBookFrom, InPolicyRequestFrom,
        /// OutPolicyRequestFrom) is a selection mode of type ADM_EXCHANGE_SELECTITEMSMODE_ENUM plus
        /// a reference collection, and the mode and the list each have their own flag, so either
        /// can be enabled without the other.
        /// </summary>
        ADM_EXCHANGE_SELECTITEMSMODE_ENUM InPolicyBookFromMode { get;set;}
        bool InPolicyBookFromModeModificationEnabled { get; set;}
        IAdmObjectReferenceModificationCollection InPolicyBookFrom { get; set;}
        bool InPolicyBookFromModificationEnabled { get;set;}
        ADM_EXCHANGE_SELECTITEMSMODE_ENUM InPolicyRequestFromMode { get;set;}
        bool InPolicyRequestFromModeModificationEnabled { get; set;}
        IAdmObjectReferenceModificationCollection InPolicyRequestFrom { get; set;}
        bool InPolicyRequestFromModificationEnabled { get; set;}
        ADM_EXCHANGE_SELECTITEMSMODE_ENUM OutPolicyRequestFromMode { get; set;}
        bool OutPolicyRequestFromModeModificationEnabled { get; set;}
        IAdmObjectReferenceModificationCollection OutPolicyRequestFrom { get; set;}
        bool OutPolicyRequestFromModificationEnabled { get;set;}
        bool AllowRecurringMeetings { get; set;}
        bool AllowRecurringMeetingsModificationEnabled { get; set;}
        bool AllowConflicts { get; set;}
        bool AllowConflictsModificationEnabled { get; set;}
        bool ScheduleOnlyDuringWorkHours { get; set;}
        bool ScheduleOnlyDuringWorkHoursModificationEnabled { get;set;}
        bool EnforceSchedulingHorizon { get; set;}
        bool EnforceSchedulingHorizonModificationEnabled { get;set;}
        int BookingWindowInDays { get;set;}
        bool BookingWindowInDaysModificationEnabled { get;set;}
        int MaximumDurationInMinutes { get; set;}
        bool MaximumDurationInMinutesModificationEnabled { get; set;}
        string MeetingOrganizerReply { get; set;}
        bool MeetingOrganizerReplyModificationEnabled { get; set;}
        bool SendOrganizerInfoOnRequestDeclined { get; set;}
        bool SendOrganizerInfoOnRequestDeclinedModificationEnabled { get; set;}
        /// <summary>
        /// The Delete, Add and Remove settings below are independent booleans, each paired with its
        /// own flag.
        /// </summary>
        bool DeleteAttachments { get; set;}
        bool DeleteAttachmentsModificationEnabled { get; set;}
        bool DeleteComments { get;set;}
        bool DeleteCommentsModificationEnabled { get; set;}
        bool DeleteSubject { get; set;}
        bool DeleteSubjectModificationEnabled { get; set;}
        bool DeleteNonCalendarItems { get; set;}
        bool DeleteNonCalendarItemsModificationEnabled { get; set;}
        bool AddOrganizerToSubject { get; set;}
        bool AddOrganizerToSubjectModificationEnabled { get; set;}
        bool RemovePrivateProperty { get; set;}
        bool RemovePrivatePropertyModificationEnabled { get; set;}
        bool TentativePendingApproval { get;set;}
        bool TentativePendingApprovalModificationEnabled { get; set;}
        /// <summary>
        /// MailboxRights is set as one whole rights object with a single flag, not as a collection
        /// of entries.
        /// </summary>
        IAdmExchangeMailboxRights MailboxRights { get;set;}
        bool MailboxRightsModificationEnabled { get; set;}
    }
}
