/*
 * Holds the resource part of ExchangePropertiesDto, which is filled in AsResource when the
 * recipient is a room or equipment mailbox. Every member can be null, so a write-back can carry
 * only the settings that change.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Exchange properties of a room or equipment mailbox: its booking delegates and policies.
    /// When written back, a null member is left unchanged.
    /// </summary>
    public class ExchangeResourceMailboxPropertiesDto
    {
        /// <summary>
        /// Unlike the other members, the policy is wrapped. A null wrapper and a wrapper holding no
        /// policy are therefore two distinct states.
        /// </summary>
        public NullableValueDto<ExchangeConfigObjectIdDto> AddressBookPolicy { get; set; }

        public string StorageDatabase { get; set; }

        public ExchangeFullAccessValueDto FullAccess { get; set; }

        /// <summary>
        /// -1 when not shown.
        /// </summary>
        public int? ResourceCapacity { get; set; }

        public ExchangeDirectoryObjectsValueDto ResourceDelegates { get; set; }

        public bool? ForwardRequestsToDelegates { get; set; }

        /// <summary>
        /// In-policy and out-of-policy requests use different value types. The out-of-policy one is
        /// a Mode together with a list of objects.
        /// </summary>
        public ExchangeBookingRequestsValueDto InPolicyRequests { get; set; }

        public ExchangeRequestersValueDto OutPolicyRequests { get; set; }

        public bool? AllowRecurringMeetings { get; set; }

        public bool? AllowConflicts { get; set; }

        public bool? ScheduleOnlyDuringWorkHours { get; set; }

        public bool? EnforceSchedulingHorizon { get; set; }

        /// <summary>
        /// The units are in the names: days here, and minutes in MaximumDurationInMinutes.
        /// </summary>
        public int? BookingWindowInDays { get; set; }

        public int? MaximumDurationInMinutes { get; set; }

        public string MeetingOrganizerReply { get; set; }

        public bool? SendOrganizerInfoOnRequestDeclined { get; set; }

        public bool? DeleteAttachments { get; set; }

        public bool? DeleteComments { get; set; }

        public bool? DeleteSubject { get; set; }

        public bool? DeleteNonCalendarItems { get; set; }

        public bool? AddOrganizerToSubject { get; set; }

        public bool? RemovePrivateProperty { get; set; }

        public bool? TentativePendingApproval { get; set; }
    }
}
