/*
 * Carries the settings for a resource mailbox and reports itself as a room through ParametersType.
 * Every settable property except StorageDatabase has a private flag, and its setter raises that
 * flag. The object therefore records which fields were assigned separately from their values, so
 * an assigned false, 0 or null can be told apart from a field that was never set. The flags are
 * exposed read-only and hidden from JSON output. Nothing in the class lowers a flag once it is
 * raised.
 */
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    public class ExchangeResourceMailboxParameters: ExchangeMailParameters
    {
        #region Resource Information
        /// <summary>
        /// Starts null and unflagged. Assigning null through the setter still raises the flag, so a
        /// null value with the flag true means null was assigned, not left alone.
        /// </summary>
        private ExchangeConfigurationObjectIdentifier addressBookPolicy;

        public ExchangeConfigurationObjectIdentifier AddressBookPolicy
        {
            get { return addressBookPolicy; }
            // The flag is raised before the value is stored, and on every assignment, including
            // one that repeats the current value. No member of the class clears it again.
            set
            {
                addressBookPolicyModificationEnabled = true;
                addressBookPolicy = value;
            }
        }
        /// <summary>
        /// JsonIgnore keeps the flag out of serialized output, and having only a getter means it
        /// cannot be written directly; it changes only as a side effect of the AddressBookPolicy
        /// setter. When Json.NET populates an instance, it calls the setters of members present in
        /// the JSON, so after deserialization the flags mark which fields the payload contained.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public bool AddressBookPolicyModificationEnabled
        {
            get { return addressBookPolicyModificationEnabled; }
        }
        private bool addressBookPolicyModificationEnabled;

        /// <summary>
        /// No modification flag goes with this value, so an unassigned StorageDatabase and one
        /// explicitly set to null look the same to a reader: both are null.
        /// </summary>
        private string storageDatabase;

        public string StorageDatabase
        {
            get { return storageDatabase; }
            set { storageDatabase = value; }
        }

        /// <summary>
        /// Defaults to 0 without the flag, so a reader must check
        /// ResourceCapacityModificationEnabled before treating 0 as a requested capacity. For
        /// example, after ResourceCapacity = 0 the value is still 0 but the flag is true. No range
        /// is checked, so negative numbers are stored as given.
        /// </summary>
        private int resourceCapacity;

        public int ResourceCapacity
        {
            get { return resourceCapacity; }
            set
            {
                resourceCapacityModificationEnabled = true;
                resourceCapacity = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool ResourceCapacityModificationEnabled
        {
            get { return resourceCapacityModificationEnabled; }
        }
        private bool resourceCapacityModificationEnabled;

        /// <summary>
        /// The setter keeps the caller's array reference rather than a copy. Later changes to that
        /// array's elements therefore appear through the getter, while the flag stays as it was. An
        /// empty array and null both count as assigned once set.
        /// </summary>
        private DirectoryObjectReference[] resourceDelegates;

        public DirectoryObjectReference[] ResourceDelegates
        {
            get { return resourceDelegates; }
            set
            {
                resourceDelegatesModificationEnabled = true;
                resourceDelegates = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool ResourceDelegatesModificationEnabled
        {
            get { return resourceDelegatesModificationEnabled; }
        }
        private bool resourceDelegatesModificationEnabled;

        /// <summary>
        /// For bool settings, the default false cannot be told apart from an assigned false except
        /// through the paired flag.
        /// </summary>
        private bool forwardRequestsToDelegates;

        public bool ForwardRequestsToDelegates
        {
            get { return forwardRequestsToDelegates; }
            set
            {
                forwardRequestsToDelegatesModificationEnabled = true;
                forwardRequestsToDelegates = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool ForwardRequestsToDelegatesModificationEnabled
        {
            get { return forwardRequestsToDelegatesModificationEnabled; }
        }
        private bool forwardRequestsToDelegatesModificationEnabled;

        /// <summary>
        /// The enum starts at its zero value with the flag off, so that zero value means something
        /// only when InPolicyRequestsProcessingModificationEnabled is true.
        /// </summary>
        private ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM inPolicyRequestsProcessingMode;

        public ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM InPolicyRequestsProcessingMode
        {
            get { return inPolicyRequestsProcessingMode; }
            set
            {
                inPolicyRequestsProcessingModificationEnabled = true;
                inPolicyRequestsProcessingMode = value;
            }
        }
        /// <summary>
        /// The flag's name drops the word Mode that the property and field carry, so a search for
        /// InPolicyRequestsProcessingModeModificationEnabled finds nothing.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public bool InPolicyRequestsProcessingModificationEnabled
        {
            get { return inPolicyRequestsProcessingModificationEnabled; }
        }
        private bool inPolicyRequestsProcessingModificationEnabled;

        /// <summary>
        /// Each mode and its reference list below are flagged independently of each other. Setting
        /// InPolicyBookFromMode leaves InPolicyBookFromModificationEnabled false until
        /// InPolicyBookFrom itself is assigned, so the mode and the list can be marked separately.
        /// </summary>
        private ADM_EXCHANGE_SELECTITEMSMODE_ENUM inPolicyBookFromMode;

        public ADM_EXCHANGE_SELECTITEMSMODE_ENUM InPolicyBookFromMode
        {
            get { return inPolicyBookFromMode; }
            set
            {
                inPolicyBookFromModeModificationEnabled = true;
                inPolicyBookFromMode = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool InPolicyBookFromModeModificationEnabled
        {
            get { return inPolicyBookFromModeModificationEnabled; }
        }
        private bool inPolicyBookFromModeModificationEnabled;

        /// <summary>
        /// Same array handling as ResourceDelegates: the reference is stored as given, and null
        /// still raises the flag.
        /// </summary>
        private DirectoryObjectReference[] inPolicyBookFrom;

        public DirectoryObjectReference[] InPolicyBookFrom
        {
            get { return inPolicyBookFrom; }
            set
            {
                inPolicyBookFromModificationEnabled = true;
                inPolicyBookFrom = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool InPolicyBookFromModificationEnabled
        {
            get { return inPolicyBookFromModificationEnabled; }
        }
        private bool inPolicyBookFromModificationEnabled;

        private ADM_EXCHANGE_SELECTITEMSMODE_ENUM inPolicyRequestFromMode;

        public ADM_EXCHANGE_SELECTITEMSMODE_ENUM InPolicyRequestFromMode
        {
            get { return inPolicyRequestFromMode; }
            set
            {
                inPolicyRequestFromModeModificationEnabled = true;
                inPolicyRequestFromMode = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool InPolicyRequestFromModeModificationEnabled
        {
            get { return inPolicyRequestFromModeModificationEnabled; }
        }
        private bool inPolicyRequestFromModeModificationEnabled;

        /// <summary>
        /// A null or empty array assigned here is flagged just like a filled one. Readers must look
        /// at the flag, not at whether the array has entries, to know it was assigned.
        /// </summary>
        private DirectoryObjectReference[] inPolicyRequestFrom;

        public DirectoryObjectReference[] InPolicyRequestFrom
        {
            get { return inPolicyRequestFrom; }
            set
            {
                inPolicyRequestFromModificationEnabled = true;
                inPolicyRequestFrom = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool InPolicyRequestFromModificationEnabled
        {
            get { return inPolicyRequestFromModificationEnabled; }
        }
        private bool inPolicyRequestFromModificationEnabled;

        /// <summary>
        /// Follows the same pattern as the InPolicy request-from pair but is stored and flagged on
        /// its own, so assigning the InPolicy values does not mark these.
        /// </summary>
        private ADM_EXCHANGE_SELECTITEMSMODE_ENUM outPolicyRequestFromMode;

        public ADM_EXCHANGE_SELECTITEMSMODE_ENUM OutPolicyRequestFromMode
        {
            get { return outPolicyRequestFromMode; }
            set
            {
                outPolicyRequestFromModeModificationEnabled = true;
                outPolicyRequestFromMode = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool OutPolicyRequestFromModeModificationEnabled
        {
            get { return outPolicyRequestFromModeModificationEnabled; }
        }
        private bool outPolicyRequestFromModeModificationEnabled;

        private DirectoryObjectReference[] outPolicyRequestFrom;

        public DirectoryObjectReference[] OutPolicyRequestFrom
        {
            get { return outPolicyRequestFrom; }
            set
            {
                outPolicyRequestFromModificationEnabled = true;
                outPolicyRequestFrom = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool OutPolicyRequestFromModificationEnabled
        {
            get { return outPolicyRequestFromModificationEnabled; }
        }
        private bool outPolicyRequestFromModificationEnabled;

        /// <summary>
        /// Like the other bool settings here, assigning false raises the flag just as true does.
        /// The flag records the assignment, not a change of value.
        /// </summary>
        private bool allowRecurringMeetings;

        public bool AllowRecurringMeetings
        {
            get { return allowRecurringMeetings; }
            set
            {
                allowRecurringMeetingsModificationEnabled = true;
                allowRecurringMeetings = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool AllowRecurringMeetingsModificationEnabled
        {
            get { return allowRecurringMeetingsModificationEnabled; }
        }
        private bool allowRecurringMeetingsModificationEnabled;

        private bool allowConflicts;

        public bool AllowConflicts
        {
            get { return allowConflicts; }
            set
            {
                allowConflictsModificationEnabled = true;
                allowConflicts = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool AllowConflictsModificationEnabled
        {
            get { return allowConflictsModificationEnabled; }
        }
        private bool allowConflictsModificationEnabled;

        private bool scheduleOnlyDuringWorkHours;

        public bool ScheduleOnlyDuringWorkHours
        {
            get { return scheduleOnlyDuringWorkHours; }
            set
            {
                scheduleOnlyDuringWorkHoursModificationEnabled = true;
                scheduleOnlyDuringWorkHours = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool ScheduleOnlyDuringWorkHoursModificationEnabled
        {
            get { return scheduleOnlyDuringWorkHoursModificationEnabled; }
        }
        private bool scheduleOnlyDuringWorkHoursModificationEnabled;

        private bool enforceSchedulingHorizon;

        public bool EnforceSchedulingHorizon
        {
            get { return enforceSchedulingHorizon; }
            set
            {
                enforceSchedulingHorizonModificationEnabled = true;
                enforceSchedulingHorizon = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool EnforceSchedulingHorizonModificationEnabled
        {
            get { return enforceSchedulingHorizonModificationEnabled; }
        }
        private bool enforceSchedulingHorizonModificationEnabled;

        /// <summary>
        /// Nullable, so null can be assigned as a value, and that still raises
        /// BookingWindowInDaysModificationEnabled. This gives three states: unflagged null, flagged
        /// null, and a flagged number such as 180. No range is checked, so zero or negative day
        /// counts are stored as given.
        /// </summary>
        private int? bookingWindowInDays;

        public int? BookingWindowInDays
        {
            get { return bookingWindowInDays; }
            set
            {
                bookingWindowInDaysModificationEnabled = true;
                bookingWindowInDays = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool BookingWindowInDaysModificationEnabled
        {
            get { return bookingWindowInDaysModificationEnabled; }
        }
        private bool bookingWindowInDaysModificationEnabled;

        /// <summary>
        /// Has the same three states as BookingWindowInDays. Minutes are stored without checks; for
        /// example, 1440 is kept as is.
        /// </summary>
        private int? maximumDurationInMinutes;

        public int? MaximumDurationInMinutes
        {
            get { return maximumDurationInMinutes; }
            set
            {
                maximumDurationInMinutesModificationEnabled = true;
                maximumDurationInMinutes = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool MaximumDurationInMinutesModificationEnabled
        {
            get { return maximumDurationInMinutesModificationEnabled; }
        }
        private bool maximumDurationInMinutesModificationEnabled;

        /// <summary>
        /// A reply assigned as an empty string is flagged and kept as empty, which is distinct from
        /// the unflagged null default.
        /// </summary>
        private string meetingOrganizerReply;

        public string MeetingOrganizerReply
        {
            get { return meetingOrganizerReply; }
            set
            {
                meetingOrganizerReplyModificationEnabled = true;
                meetingOrganizerReply = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool MeetingOrganizerReplyModificationEnabled
        {
            get { return meetingOrganizerReplyModificationEnabled; }
        }
        private bool meetingOrganizerReplyModificationEnabled;

        private bool sendOrganizerInfoOnRequestDeclined;

        public bool SendOrganizerInfoOnRequestDeclined
        {
            get { return sendOrganizerInfoOnRequestDeclined; }
            set
            {
                sendOrganizerInfoOnRequestDeclinedModificationEnabled = true;
                sendOrganizerInfoOnRequestDeclined = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool SendOrganizerInfoOnRequestDeclinedModificationEnabled
        {
            get { return sendOrganizerInfoOnRequestDeclinedModificationEnabled; }
        }
        private bool sendOrganizerInfoOnRequestDeclinedModificationEnabled;

        /// <summary>
        /// The four Delete settings that start here each keep their own flag, so assigning one says
        /// nothing about the others.
        /// </summary>
        private bool deleteAttachments;

        public bool DeleteAttachments
        {
            get { return deleteAttachments; }
            set
            {
                deleteAttachmentsModificationEnabled = true;
                deleteAttachments = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool DeleteAttachmentsModificationEnabled
        {
            get { return deleteAttachmentsModificationEnabled; }
        }
        private bool deleteAttachmentsModificationEnabled;

        private bool deleteComments;

        public bool DeleteComments
        {
            get { return deleteComments; }
            set
            {
                deleteCommentsModificationEnabled = true;
                deleteComments = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool DeleteCommentsModificationEnabled
        {
            get { return deleteCommentsModificationEnabled; }
        }
        private bool deleteCommentsModificationEnabled;

        private bool deleteSubject;

        public bool DeleteSubject
        {
            get { return deleteSubject; }
            set
            {
                deleteSubjectModificationEnabled = true;
                deleteSubject = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool DeleteSubjectModificationEnabled
        {
            get { return deleteSubjectModificationEnabled; }
        }
        private bool deleteSubjectModificationEnabled;

        private bool deleteNonCalendarItems;

        public bool DeleteNonCalendarItems
        {
            get { return deleteNonCalendarItems; }
            set
            {
                deleteNonCalendarItemsModificationEnabled = true;
                deleteNonCalendarItems = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool DeleteNonCalendarItemsModificationEnabled
        {
            get { return deleteNonCalendarItemsModificationEnabled; }
        }
        private bool deleteNonCalendarItemsModificationEnabled;

        private bool addOrganizerToSubject;

        public bool AddOrganizerToSubject
        {
            get { return addOrganizerToSubject; }
            set
            {
                addOrganizerToSubjectModificationEnabled = true;
                addOrganizerToSubject = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool AddOrganizerToSubjectModificationEnabled
        {
            get { return addOrganizerToSubjectModificationEnabled; }
        }
        private bool addOrganizerToSubjectModificationEnabled;

        private bool removePrivateProperty;

        public bool RemovePrivateProperty
        {
            get { return removePrivateProperty; }
            set
            {
                removePrivatePropertyModificationEnabled = true;
                removePrivateProperty = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool RemovePrivatePropertyModificationEnabled
        {
            get { return removePrivatePropertyModificationEnabled; }
        }
        private bool removePrivatePropertyModificationEnabled;

        private bool tentativePendingApproval;

        public bool TentativePendingApproval
        {
            get { return tentativePendingApproval; }
            set
            {
                tentativePendingApprovalModificationEnabled = true;
                tentativePendingApproval = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool TentativePendingApprovalModificationEnabled
        {
            get { return tentativePendingApprovalModificationEnabled; }
        }
        private bool tentativePendingApprovalModificationEnabled;
        #endregion

        #region Resource Permissions
        /// <summary>
        /// The permissions object is stored by reference as given. Changes made to that object
        /// after assignment show through the getter but do not touch the flag, which tracks only
        /// assignment of the property.
        /// </summary>
        private ExchangeFullAccessPermissions fullAccessPermissions;

        public ExchangeFullAccessPermissions FullAccessPermissions
        {
            get { return fullAccessPermissions; }
            set
            {
                fullAccessPermissionsModificationEnabled = true;
                fullAccessPermissions = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore()]
        public bool FullAccessPermissionsModificationEnabled
        {
            get { return fullAccessPermissionsModificationEnabled; }
        }
        private bool fullAccessPermissionsModificationEnabled;
        #endregion

        #region ExchangeMailParameters 
        /// <summary>
        /// Fixed value with no setter and no flag. Every instance reports
        /// ADM_EXCHANGE_MAILPARAMS_ROOM to code that works through the ExchangeMailParameters base
        /// type, whatever its other fields hold.
        /// </summary>
        public override ADM_EXCHANGE_MAILPARAMSTYPE_ENUM ParametersType
        {
            get { return ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMS_ROOM; }
        }
        #endregion
    }
}
