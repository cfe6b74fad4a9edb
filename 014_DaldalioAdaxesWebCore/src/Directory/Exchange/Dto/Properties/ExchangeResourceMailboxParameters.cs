/*
 * Carries the settings of a resource mailbox as a partial update: address book policy, capacity,
 * delegates, booking rules for in-policy and out-of-policy requests, calendar processing options
 * and full-access permissions. Every setter declared here except StorageDatabase raises a private
 * flag before storing its value, and the class never clears these flags. JsonIgnore keeps the
 * flags out of JSON. Newtonsoft.Json calls setters only for members present in the input, so after
 * deserialization a false flag means the value was absent. ParametersType overrides the inherited
 * member, so a holder of an ExchangeMailParameters reference can read which kind of parameters it
 * has.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeResourceMailboxParameters : ExchangeMailParameters
    {
        #region private fields

        /// <summary>
        /// Assigning null still raises the flag, which lets a request clear the policy rather than
        /// omit it.
        /// </summary>
        private ExchangeConfigurationObjectIdentifier addressBookPolicy;
        private bool addressBookPolicyModificationEnabled;

        private string storageDatabase;

        /// <summary>
        /// A plain int, so a new object reads 0 here; only the flag separates an assigned 0 from an
        /// untouched default.
        /// </summary>
        private int resourceCapacity;
        private bool resourceCapacityModificationEnabled;

        /// <summary>
        /// Delegates are held as an array reference; duplicates, nulls and empty arrays pass
        /// through unchecked.
        /// </summary>
        private DirectoryObjectReferenceDto[] resourceDelegates;
        private bool resourceDelegatesModificationEnabled;

        private bool forwardRequestsToDelegates;
        private bool forwardRequestsToDelegatesModificationEnabled;

        /// <summary>
        /// The matching flag field is named inPolicyRequestsProcessingModificationEnabled, without
        /// the word Mode.
        /// </summary>
        private ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM inPolicyRequestsProcessingMode;
        private bool inPolicyRequestsProcessingModificationEnabled;

        /// <summary>
        /// Each of the three request sources below pairs a mode enum with a reference array, and
        /// the mode and array carry separate flags, so a request may set the mode, the list, or
        /// both.
        /// </summary>
        private ADM_EXCHANGE_SELECTITEMSMODE_ENUM inPolicyBookFromMode;
        private bool inPolicyBookFromModeModificationEnabled;
        private DirectoryObjectReferenceDto[] inPolicyBookFrom;
        private bool inPolicyBookFromModificationEnabled;

        private ADM_EXCHANGE_SELECTITEMSMODE_ENUM inPolicyRequestFromMode;
        private bool inPolicyRequestFromModeModificationEnabled;
        private DirectoryObjectReferenceDto[] inPolicyRequestFrom;
        private bool inPolicyRequestFromModificationEnabled;

        /// <summary>
        /// Out-of-policy requests have their own mode and list, kept apart from the in-policy pairs
        /// above.
        /// </summary>
        private ADM_EXCHANGE_SELECTITEMSMODE_ENUM outPolicyRequestFromMode;
        private bool outPolicyRequestFromModeModificationEnabled;
        private DirectoryObjectReferenceDto[] outPolicyRequestFrom;
        private bool outPolicyRequestFromModificationEnabled;

        private bool allowRecurringMeetings;
        private bool allowRecurringMeetingsModificationEnabled;

        private bool allowConflicts;
        private bool allowConflictsModificationEnabled;

        private bool scheduleOnlyDuringWorkHours;
        private bool scheduleOnlyDuringWorkHoursModificationEnabled;

        private bool enforceSchedulingHorizon;
        private bool enforceSchedulingHorizonModificationEnabled;

        /// <summary>
        /// Nullable, so null is a value distinct from 0; assigning null raises
        /// bookingWindowInDaysModificationEnabled just as a number does.
        /// </summary>
        private int? bookingWindowInDays;
        private bool bookingWindowInDaysModificationEnabled;

        /// <summary>
        /// Same nullable pattern as bookingWindowInDays; the class places no range or sign limit on
        /// the minutes.
        /// </summary>
        private int? maximumDurationInMinutes;
        private bool maximumDurationInMinutesModificationEnabled;

        /// <summary>
        /// Free text stored as given; an empty string and null both count as an assignment.
        /// </summary>
        private string meetingOrganizerReply;
        private bool meetingOrganizerReplyModificationEnabled;

        private bool sendOrganizerInfoOnRequestDeclined;
        private bool sendOrganizerInfoOnRequestDeclinedModificationEnabled;

        private bool deleteAttachments;
        private bool deleteAttachmentsModificationEnabled;

        private bool deleteComments;
        private bool deleteCommentsModificationEnabled;

        private bool deleteSubject;
        private bool deleteSubjectModificationEnabled;

        private bool deleteNonCalendarItems;
        private bool deleteNonCalendarItemsModificationEnabled;

        private bool addOrganizerToSubject;
        private bool addOrganizerToSubjectModificationEnabled;

        private bool removePrivateProperty;
        private bool removePrivatePropertyModificationEnabled;

        private bool tentativePendingApproval;
        private bool tentativePendingApprovalModificationEnabled;

        /// <summary>
        /// Holds the whole ExchangeFullAccessPermissions object, so its items and its inherited
        /// flag are replaced together under one modification flag.
        /// </summary>
        private ExchangeFullAccessPermissions fullAccessPermissions;
        private bool fullAccessPermissionsModificationEnabled;

        #endregion private fields

        /// <summary>
        /// Expression-bodied override with no setter, so it always returns the resource-mailbox
        /// constant whatever the other state.
        /// </summary>
        public override ADM_EXCHANGE_MAILPARAMSTYPE_ENUM ParametersType => ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_RESOURCEMAILBOX;

        #region public properties

        public ExchangeConfigurationObjectIdentifier AddressBookPolicy
        {
            get => addressBookPolicy;
            set
            {
                addressBookPolicyModificationEnabled = true;
                addressBookPolicy = value;
            }
        }

        /// <summary>
        /// Get-only and marked JsonIgnore, so the flag is neither written to JSON nor read from it.
        /// </summary>
        [JsonIgnore]
        public bool AddressBookPolicyModificationEnabled => addressBookPolicyModificationEnabled;

        public string StorageDatabase
        {
            get => storageDatabase;
            set
            {
                // Unlike the neighbouring setters, this one only stores the value, so nothing
                // records whether StorageDatabase was assigned.
                storageDatabase = value;
            }
        }

        /// <summary>
        /// Example: a new object gives ResourceCapacity 0 with its flag false; after
        /// ResourceCapacity = 0 it is still 0 with the flag true; after ResourceCapacity = 5 it is
        /// 5 with the flag true.
        /// </summary>
        public int ResourceCapacity
        {
            get => resourceCapacity;
            set
            {
                resourceCapacityModificationEnabled = true;
                resourceCapacity = value;
            }
        }

        [JsonIgnore]
        public bool ResourceCapacityModificationEnabled => resourceCapacityModificationEnabled;

        /// <summary>
        /// Replacing the array sets the flag, but changing elements inside the returned array does
        /// not, because the getter hands back the stored reference.
        /// </summary>
        public DirectoryObjectReferenceDto[] ResourceDelegates
        {
            get => resourceDelegates;
            set
            {
                resourceDelegatesModificationEnabled = true;
                resourceDelegates = value;
            }
        }

        [JsonIgnore]
        public bool ResourceDelegatesModificationEnabled => resourceDelegatesModificationEnabled;

        /// <summary>
        /// Independent of ResourceDelegates: setting this does not mark the delegate list as
        /// modified.
        /// </summary>
        public bool ForwardRequestsToDelegates
        {
            get => forwardRequestsToDelegates;
            set
            {
                forwardRequestsToDelegatesModificationEnabled = true;
                forwardRequestsToDelegates = value;
            }
        }

        [JsonIgnore]
        public bool ForwardRequestsToDelegatesModificationEnabled => forwardRequestsToDelegatesModificationEnabled;

        public ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM InPolicyRequestsProcessingMode
        {
            get => inPolicyRequestsProcessingMode;
            set
            {
                inPolicyRequestsProcessingModificationEnabled = true;
                inPolicyRequestsProcessingMode = value;
            }
        }

        [JsonIgnore]
        public bool InPolicyRequestsProcessingModificationEnabled => inPolicyRequestsProcessingModificationEnabled;

        /// <summary>
        /// Mode and list are independent, so setting InPolicyBookFromMode alone leaves
        /// InPolicyBookFromModificationEnabled false.
        /// </summary>
        public ADM_EXCHANGE_SELECTITEMSMODE_ENUM InPolicyBookFromMode
        {
            get => inPolicyBookFromMode;
            set
            {
                inPolicyBookFromModeModificationEnabled = true;
                inPolicyBookFromMode = value;
            }
        }

        [JsonIgnore]
        public bool InPolicyBookFromModeModificationEnabled => inPolicyBookFromModeModificationEnabled;

        /// <summary>
        /// Same array-reference behaviour as ResourceDelegates: edits to elements go unflagged.
        /// </summary>
        public DirectoryObjectReferenceDto[] InPolicyBookFrom
        {
            get => inPolicyBookFrom;
            set
            {
                inPolicyBookFromModificationEnabled = true;
                inPolicyBookFrom = value;
            }
        }

        [JsonIgnore]
        public bool InPolicyBookFromModificationEnabled => inPolicyBookFromModificationEnabled;

        public ADM_EXCHANGE_SELECTITEMSMODE_ENUM InPolicyRequestFromMode
        {
            get => inPolicyRequestFromMode;
            set
            {
                inPolicyRequestFromModeModificationEnabled = true;
                inPolicyRequestFromMode = value;
            }
        }

        [JsonIgnore]
        public bool InPolicyRequestFromModeModificationEnabled => inPolicyRequestFromModeModificationEnabled;

        /// <summary>
        /// The request-from list follows the same mode and list pairing as InPolicyBookFrom.
        /// </summary>
        public DirectoryObjectReferenceDto[] InPolicyRequestFrom
        {
            get => inPolicyRequestFrom;
            set
            {
                inPolicyRequestFromModificationEnabled = true;
                inPolicyRequestFrom = value;
            }
        }

        [JsonIgnore]
        public bool InPolicyRequestFromModificationEnabled => inPolicyRequestFromModificationEnabled;

        /// <summary>
        /// Mode for out-of-policy requesters; as with the in-policy modes, the enum value is stored
        /// without checking that it is a defined member.
        /// </summary>
        public ADM_EXCHANGE_SELECTITEMSMODE_ENUM OutPolicyRequestFromMode
        {
            get => outPolicyRequestFromMode;
            set
            {
                outPolicyRequestFromModeModificationEnabled = true;
                outPolicyRequestFromMode = value;
            }
        }

        [JsonIgnore]
        public bool OutPolicyRequestFromModeModificationEnabled => outPolicyRequestFromModeModificationEnabled;

        /// <summary>
        /// Out-of-policy list; setting it does not touch the in-policy request or booking flags.
        /// </summary>
        public DirectoryObjectReferenceDto[] OutPolicyRequestFrom
        {
            get => outPolicyRequestFrom;
            set
            {
                outPolicyRequestFromModificationEnabled = true;
                outPolicyRequestFrom = value;
            }
        }

        [JsonIgnore]
        public bool OutPolicyRequestFromModificationEnabled => outPolicyRequestFromModificationEnabled;

        /// <summary>
        /// The boolean booking options from here on share one shape: a plain bool whose default
        /// false cannot be told apart from an assigned false except through its flag.
        /// </summary>
        public bool AllowRecurringMeetings
        {
            get => allowRecurringMeetings;
            set
            {
                allowRecurringMeetingsModificationEnabled = true;
                allowRecurringMeetings = value;
            }
        }

        [JsonIgnore]
        public bool AllowRecurringMeetingsModificationEnabled => allowRecurringMeetingsModificationEnabled;

        public bool AllowConflicts
        {
            get => allowConflicts;
            set
            {
                allowConflictsModificationEnabled = true;
                allowConflicts = value;
            }
        }

        [JsonIgnore]
        public bool AllowConflictsModificationEnabled => allowConflictsModificationEnabled;

        public bool ScheduleOnlyDuringWorkHours
        {
            get => scheduleOnlyDuringWorkHours;
            set
            {
                scheduleOnlyDuringWorkHoursModificationEnabled = true;
                scheduleOnlyDuringWorkHours = value;
            }
        }

        [JsonIgnore]
        public bool ScheduleOnlyDuringWorkHoursModificationEnabled => scheduleOnlyDuringWorkHoursModificationEnabled;

        /// <summary>
        /// EnforceSchedulingHorizon and BookingWindowInDays are separate properties with separate
        /// flags; nothing here links one to the other.
        /// </summary>
        public bool EnforceSchedulingHorizon
        {
            get => enforceSchedulingHorizon;
            set
            {
                enforceSchedulingHorizonModificationEnabled = true;
                enforceSchedulingHorizon = value;
            }
        }

        [JsonIgnore]
        public bool EnforceSchedulingHorizonModificationEnabled => enforceSchedulingHorizonModificationEnabled;

        /// <summary>
        /// Example: BookingWindowInDays = null gives the value null with the flag true;
        /// BookingWindowInDays = 180 gives 180 with the flag true; an untouched object gives null
        /// with the flag false.
        /// </summary>
        public int? BookingWindowInDays
        {
            get => bookingWindowInDays;
            set
            {
                bookingWindowInDaysModificationEnabled = true;
                bookingWindowInDays = value;
            }
        }

        [JsonIgnore]
        public bool BookingWindowInDaysModificationEnabled => bookingWindowInDaysModificationEnabled;

        public int? MaximumDurationInMinutes
        {
            get => maximumDurationInMinutes;
            set
            {
                maximumDurationInMinutesModificationEnabled = true;
                maximumDurationInMinutes = value;
            }
        }

        [JsonIgnore]
        public bool MaximumDurationInMinutesModificationEnabled => maximumDurationInMinutesModificationEnabled;

        public string MeetingOrganizerReply
        {
            get => meetingOrganizerReply;
            set
            {
                meetingOrganizerReplyModificationEnabled = true;
                meetingOrganizerReply = value;
            }
        }

        [JsonIgnore]
        public bool MeetingOrganizerReplyModificationEnabled => meetingOrganizerReplyModificationEnabled;

        public bool SendOrganizerInfoOnRequestDeclined
        {
            get => sendOrganizerInfoOnRequestDeclined;
            set
            {
                sendOrganizerInfoOnRequestDeclinedModificationEnabled = true;
                sendOrganizerInfoOnRequestDeclined = value;
            }
        }

        [JsonIgnore]
        public bool SendOrganizerInfoOnRequestDeclinedModificationEnabled => sendOrganizerInfoOnRequestDeclinedModificationEnabled;

        /// <summary>
        /// The delete options each have their own flag, so a request can turn on DeleteAttachments
        /// without touching DeleteComments, DeleteSubject or DeleteNonCalendarItems.
        /// </summary>
        public bool DeleteAttachments
        {
            get => deleteAttachments;
            set
            {
                deleteAttachmentsModificationEnabled = true;
                deleteAttachments = value;
            }
        }

        [JsonIgnore]
        public bool DeleteAttachmentsModificationEnabled => deleteAttachmentsModificationEnabled;

        public bool DeleteComments
        {
            get => deleteComments;
            set
            {
                deleteCommentsModificationEnabled = true;
                deleteComments = value;
            }
        }

        [JsonIgnore]
        public bool DeleteCommentsModificationEnabled => deleteCommentsModificationEnabled;

        public bool DeleteSubject
        {
            get => deleteSubject;
            set
            {
                deleteSubjectModificationEnabled = true;
                deleteSubject = value;
            }
        }

        [JsonIgnore]
        public bool DeleteSubjectModificationEnabled => deleteSubjectModificationEnabled;

        /// <summary>
        /// DeleteNonCalendarItems is flagged on its own, separately from the three delete options
        /// above it.
        /// </summary>
        public bool DeleteNonCalendarItems
        {
            get => deleteNonCalendarItems;
            set
            {
                deleteNonCalendarItemsModificationEnabled = true;
                deleteNonCalendarItems = value;
            }
        }

        [JsonIgnore]
        public bool DeleteNonCalendarItemsModificationEnabled => deleteNonCalendarItemsModificationEnabled;

        /// <summary>
        /// AddOrganizerToSubject and DeleteSubject have independent flags; the class does not check
        /// combinations of them.
        /// </summary>
        public bool AddOrganizerToSubject
        {
            get => addOrganizerToSubject;
            set
            {
                addOrganizerToSubjectModificationEnabled = true;
                addOrganizerToSubject = value;
            }
        }

        [JsonIgnore]
        public bool AddOrganizerToSubjectModificationEnabled => addOrganizerToSubjectModificationEnabled;

        public bool RemovePrivateProperty
        {
            get => removePrivateProperty;
            set
            {
                removePrivatePropertyModificationEnabled = true;
                removePrivateProperty = value;
            }
        }

        [JsonIgnore]
        public bool RemovePrivatePropertyModificationEnabled => removePrivatePropertyModificationEnabled;

        /// <summary>
        /// Like the other options, its flag stays true after the first assignment, even if the
        /// value is later set back to false.
        /// </summary>
        public bool TentativePendingApproval
        {
            get => tentativePendingApproval;
            set
            {
                tentativePendingApprovalModificationEnabled = true;
                tentativePendingApproval = value;
            }
        }

        [JsonIgnore]
        public bool TentativePendingApprovalModificationEnabled => tentativePendingApprovalModificationEnabled;

        /// <summary>
        /// Assigning a new object raises the flag, but editing FullAccessItems or
        /// IncludeInheritedPermissions on the returned object does not, since those setters belong
        /// to the other class.
        /// </summary>
        public ExchangeFullAccessPermissions FullAccessPermissions
        {
            get => fullAccessPermissions;
            set
            {
                fullAccessPermissionsModificationEnabled = true;
                fullAccessPermissions = value;
            }
        }

        /// <summary>
        /// Read-only view of the full-access flag, excluded from JSON like the other flags.
        /// </summary>
        [JsonIgnore]
        public bool FullAccessPermissionsModificationEnabled => fullAccessPermissionsModificationEnabled;

        #endregion public properties
    }
}
