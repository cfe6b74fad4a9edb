/*
 * Holds calendar-processing settings as named PowerShell properties and exposes them through typed
 * accessors. The constructor registers every setting in the inherited Properties collection under
 * its name constant. It attaches a converter only to the enum, string-list, integer and
 * single-string settings, and creates the rest without one. Each accessor reads or writes its
 * entry through the same constant, so an accessor works only for a key the constructor has added.
 * AddContainedObjectIdsToConverter reads the four string-list settings back through their
 * accessors and passes every non-empty identifier to an object reference converter.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    class CalendarConfigurationPropertySet : PSPropertySet
    {
        #region Properties names
        /// <summary>
        /// Each name is both the key in Properties and the name given to its PSProperty in the
        /// constructor, so renaming a constant changes both together and keeps accessor lookups
        /// matching.
        /// </summary>
        public const string AutomateProcessingName = "AutomateProcessing";
        public const string RemoveForwardedMeetingNotificationsName = "RemoveForwardedMeetingNotifications";
        public const string RemoveOldMeetingMessagesName = "RemoveOldMeetingMessages";
        public const string AddNewRequestsTentativelyName = "AddNewRequestsTentatively";
        public const string ProcessExternalMeetingMessagesName = "ProcessExternalMeetingMessages";
        public const string ResourceDelegatesName = "ResourceDelegates";
        public const string ForwardRequestsToDelegatesName = "ForwardRequestsToDelegates";
        public const string AllBookInPolicyName = "AllBookInPolicy";
        public const string BookInPolicyName = "BookInPolicy";
        public const string AllRequestInPolicyName = "AllRequestInPolicy";
        public const string RequestInPolicyName = "RequestInPolicy";
        public const string AllRequestOutOfPolicyName = "AllRequestOutOfPolicy";
        public const string RequestOutOfPolicyName = "RequestOutOfPolicy";
        public const string AllowRecurringMeetingsName = "AllowRecurringMeetings";
        public const string AllowConflictsName = "AllowConflicts";
        public const string ScheduleOnlyDuringWorkHoursName = "ScheduleOnlyDuringWorkHours";
        public const string EnforceSchedulingHorizonName = "EnforceSchedulingHorizon";
        public const string BookingWindowInDaysName = "BookingWindowInDays";
        public const string MaximumDurationInMinutesName = "MaximumDurationInMinutes";
        public const string AddAdditionalResponseName = "AddAdditionalResponse";
        public const string AdditionalResponseName = "AdditionalResponse";
        public const string OrganizerInfoName = "OrganizerInfo";
        public const string DeleteAttachmentsName = "DeleteAttachments";
        public const string DeleteCommentsName = "DeleteComments";
        public const string DeleteSubjectName = "DeleteSubject";
        public const string DeleteNonCalendarItemsName = "DeleteNonCalendarItems";
        public const string AddOrganizerToSubjectName = "AddOrganizerToSubject";
        public const string RemovePrivatePropertyName = "RemovePrivateProperty";
        public const string TentativePendingApprovalName = "TentativePendingApproval";
        #endregion

        /// <summary>
        /// Registers all 29 settings in declaration order. The converter follows the accessor's
        /// type: the enum converter for AutomateProcessing, StringsConverter for the four
        /// string-array lists, IntConverter for the two integers and StringConverter for
        /// AdditionalResponse. The boolean settings use the single-argument PSProperty constructor.
        /// A new setting needs a constant, an entry here and an accessor that uses that same
        /// constant.
        /// </summary>
        public CalendarConfigurationPropertySet()
        {
            // CalendarProcessingFlagsConverter is a static field declared at the bottom of the
            // class. Static field initializers run before any instance constructor, so it is
            // already set when this line runs.
            Properties.Add(AutomateProcessingName, new PSProperty(AutomateProcessingName, CalendarProcessingFlagsConverter));
            Properties.Add(RemoveForwardedMeetingNotificationsName, new PSProperty(RemoveForwardedMeetingNotificationsName));
            Properties.Add(RemoveOldMeetingMessagesName, new PSProperty(RemoveOldMeetingMessagesName));
            Properties.Add(AddNewRequestsTentativelyName, new PSProperty(AddNewRequestsTentativelyName));
            Properties.Add(ProcessExternalMeetingMessagesName, new PSProperty(ProcessExternalMeetingMessagesName));
            Properties.Add(ResourceDelegatesName, new PSProperty(ResourceDelegatesName, PrimitivesPSPropertyConverter.StringsConverter));
            Properties.Add(ForwardRequestsToDelegatesName, new PSProperty(ForwardRequestsToDelegatesName));
            Properties.Add(AllBookInPolicyName, new PSProperty(AllBookInPolicyName));
            Properties.Add(BookInPolicyName, new PSProperty(BookInPolicyName, PrimitivesPSPropertyConverter.StringsConverter));
            Properties.Add(AllRequestInPolicyName, new PSProperty(AllRequestInPolicyName));
            Properties.Add(RequestInPolicyName, new PSProperty(RequestInPolicyName, PrimitivesPSPropertyConverter.StringsConverter));
            Properties.Add(AllRequestOutOfPolicyName, new PSProperty(AllRequestOutOfPolicyName));
            Properties.Add(RequestOutOfPolicyName, new PSProperty(RequestOutOfPolicyName, PrimitivesPSPropertyConverter.StringsConverter));
            Properties.Add(AllowRecurringMeetingsName, new PSProperty(AllowRecurringMeetingsName));
            Properties.Add(AllowConflictsName, new PSProperty(AllowConflictsName));
            Properties.Add(ScheduleOnlyDuringWorkHoursName, new PSProperty(ScheduleOnlyDuringWorkHoursName));
            Properties.Add(EnforceSchedulingHorizonName, new PSProperty(EnforceSchedulingHorizonName));
            Properties.Add(BookingWindowInDaysName, new PSProperty(BookingWindowInDaysName, PrimitivesPSPropertyConverter.IntConverter));
            Properties.Add(MaximumDurationInMinutesName, new PSProperty(MaximumDurationInMinutesName, PrimitivesPSPropertyConverter.IntConverter));
            Properties.Add(AddAdditionalResponseName, new PSProperty(AddAdditionalResponseName));
            Properties.Add(AdditionalResponseName, new PSProperty(AdditionalResponseName, PrimitivesPSPropertyConverter.StringConverter));
            Properties.Add(OrganizerInfoName, new PSProperty(OrganizerInfoName));
            Properties.Add(DeleteAttachmentsName, new PSProperty(DeleteAttachmentsName));
            Properties.Add(DeleteCommentsName, new PSProperty(DeleteCommentsName));
            Properties.Add(DeleteSubjectName, new PSProperty(DeleteSubjectName));
            Properties.Add(DeleteNonCalendarItemsName, new PSProperty(DeleteNonCalendarItemsName));
            Properties.Add(AddOrganizerToSubjectName, new PSProperty(AddOrganizerToSubjectName));
            Properties.Add(RemovePrivatePropertyName, new PSProperty(RemovePrivatePropertyName));
            Properties.Add(TentativePendingApprovalName, new PSProperty(TentativePendingApprovalName));
        }


        #region Easy access members
        /// <summary>
        /// The getter is the only accessor here that passes a value (CalendarProcessingFlags.None)
        /// to GetValueAs rather than a type argument.
        /// </summary>
        public CalendarProcessingFlags AutomateProcessing
        {
            get { return Properties[AutomateProcessingName].GetValueAs(CalendarProcessingFlags.None); }
            set { Properties[AutomateProcessingName].Value = value; }
        }

        public bool RemoveForwardedMeetingNotifications
        {
            get { return Properties[RemoveForwardedMeetingNotificationsName].GetValueAs<bool>(); }
            set { Properties[RemoveForwardedMeetingNotificationsName].Value = value; }
        }

        public bool RemoveOldMeetingMessages
        {
            get { return Properties[RemoveOldMeetingMessagesName].GetValueAs<bool>(); }
            set { Properties[RemoveOldMeetingMessagesName].Value = value; }
        }

        public bool AddNewRequestsTentatively
        {
            get { return Properties[AddNewRequestsTentativelyName].GetValueAs<bool>(); }
            set { Properties[AddNewRequestsTentativelyName].Value = value; }
        }

        public bool ProcessExternalMeetingMessages
        {
            get { return Properties[ProcessExternalMeetingMessagesName].GetValueAs<bool>(); }
            set { Properties[ProcessExternalMeetingMessagesName].Value = value; }
        }

        /// <summary>
        /// The ?? fallback turns a null stored value into an empty array, so callers,
        /// AddContainedObjectIdsToConverter among them, can enumerate the result without a null
        /// check. BookInPolicy, RequestInPolicy and RequestOutOfPolicy use the same pattern.
        /// </summary>
        public string[] ResourceDelegates
        {
            get { return Properties[ResourceDelegatesName].GetValueAs<string[]>() ?? Array.Empty<string>(); }
            set { Properties[ResourceDelegatesName].Value = value; }
        }

        public bool ForwardRequestsToDelegates
        {
            get { return Properties[ForwardRequestsToDelegatesName].GetValueAs<bool>(); }
            set { Properties[ForwardRequestsToDelegatesName].Value = value; }
        }

        public bool AllBookInPolicy
        {
            get { return Properties[AllBookInPolicyName].GetValueAs<bool>(); }
            set { Properties[AllBookInPolicyName].Value = value; }
        }

        public string[] BookInPolicy
        {
            get { return Properties[BookInPolicyName].GetValueAs<string[]>() ?? Array.Empty<string>(); }
            set { Properties[BookInPolicyName].Value = value; }
        }

        public bool AllRequestInPolicy
        {
            get { return Properties[AllRequestInPolicyName].GetValueAs<bool>(); }
            set { Properties[AllRequestInPolicyName].Value = value; }
        }

        public string[] RequestInPolicy
        {
            get { return Properties[RequestInPolicyName].GetValueAs<string[]>() ?? Array.Empty<string>(); }
            set { Properties[RequestInPolicyName].Value = value; }
        }

        public bool AllRequestOutOfPolicy
        {
            get { return Properties[AllRequestOutOfPolicyName].GetValueAs<bool>(); }
            set { Properties[AllRequestOutOfPolicyName].Value = value; }
        }

        public string[] RequestOutOfPolicy
        {
            get { return Properties[RequestOutOfPolicyName].GetValueAs<string[]>() ?? Array.Empty<string>(); }
            set { Properties[RequestOutOfPolicyName].Value = value; }
        }

        public bool AllowRecurringMeetings
        {
            get { return Properties[AllowRecurringMeetingsName].GetValueAs<bool>(); }
            set { Properties[AllowRecurringMeetingsName].Value = value; }
        }

        public bool AllowConflicts
        {
            get { return Properties[AllowConflictsName].GetValueAs<bool>(); }
            set { Properties[AllowConflictsName].Value = value; }
        }

        public bool ScheduleOnlyDuringWorkHours
        {
            get { return Properties[ScheduleOnlyDuringWorkHoursName].GetValueAs<bool>(); }
            set { Properties[ScheduleOnlyDuringWorkHoursName].Value = value; }
        }

        public bool EnforceSchedulingHorizon
        {
            get { return Properties[EnforceSchedulingHorizonName].GetValueAs<bool>(); }
            set { Properties[EnforceSchedulingHorizonName].Value = value; }
        }

        /// <summary>
        /// This class checks no range on the day count or on MaximumDurationInMinutes below.
        /// Whatever GetValueAs&lt;int&gt; yields is returned, and any int is stored as given.
        /// </summary>
        public int BookingWindowInDays
        {
            get { return Properties[BookingWindowInDaysName].GetValueAs<int>(); }
            set { Properties[BookingWindowInDaysName].Value = value; }
        }

        public int MaximumDurationInMinutes
        {
            get { return Properties[MaximumDurationInMinutesName].GetValueAs<int>(); }
            set { Properties[MaximumDurationInMinutesName].Value = value; }
        }

        public bool AddAdditionalResponse
        {
            get { return Properties[AddAdditionalResponseName].GetValueAs<bool>(); }
            set { Properties[AddAdditionalResponseName].Value = value; }
        }

        /// <summary>
        /// Unlike the string-array accessors, this getter has no ?? fallback. A missing value comes
        /// back as whatever GetValueAs&lt;string&gt; returns, which can be null.
        /// </summary>
        public string AdditionalResponse
        {
            get { return Properties[AdditionalResponseName].GetValueAs<string>(); }
            set { Properties[AdditionalResponseName].Value = value; }
        }

        public bool OrganizerInfo
        {
            get { return Properties[OrganizerInfoName].GetValueAs<bool>(); }
            set { Properties[OrganizerInfoName].Value = value; }
        }

        public bool DeleteAttachments
        {
            get { return Properties[DeleteAttachmentsName].GetValueAs<bool>(); }
            set { Properties[DeleteAttachmentsName].Value = value; }
        }

        public bool DeleteComments
        {
            get { return Properties[DeleteCommentsName].GetValueAs<bool>(); }
            set { Properties[DeleteCommentsName].Value = value; }
        }

        public bool DeleteSubject
        {
            get { return Properties[DeleteSubjectName].GetValueAs<bool>(); }
            set { Properties[DeleteSubjectName].Value = value; }
        }

        public bool DeleteNonCalendarItems
        {
            get { return Properties[DeleteNonCalendarItemsName].GetValueAs<bool>(); }
            set { Properties[DeleteNonCalendarItemsName].Value = value; }
        }

        public bool AddOrganizerToSubject
        {
            get { return Properties[AddOrganizerToSubjectName].GetValueAs<bool>(); }
            set { Properties[AddOrganizerToSubjectName].Value = value; }
        }

        public bool RemovePrivateProperty
        {
            get { return Properties[RemovePrivatePropertyName].GetValueAs<bool>(); }
            set { Properties[RemovePrivatePropertyName].Value = value; }
        }

        public bool TentativePendingApproval
        {
            get { return Properties[TentativePendingApprovalName].GetValueAs<bool>(); }
            set { Properties[TentativePendingApprovalName].Value = value; }
        }

        /// <summary>
        /// Collects identifiers from ResourceDelegates, BookInPolicy, RequestInPolicy and
        /// RequestOutOfPolicy, in that order, and registers each non-empty one with the given
        /// converter. The list is not deduplicated, so an identifier that appears in two lists is
        /// passed twice. For example, ResourceDelegates {"a", ""} and BookInPolicy {"a"} give two
        /// calls with "a" and none for the empty string. The converter is dereferenced only when at
        /// least one identifier passes the filter.
        /// </summary>
        public void AddContainedObjectIdsToConverter(IAdmObjectReferenceConverter objectReferenceProvider)
        {
            // The four getters fall back to an empty array, so the AddRange calls below never
            // receive null.
            var idsList = new System.Collections.Generic.List<string>();
            idsList.AddRange(this.ResourceDelegates);
            idsList.AddRange(this.BookInPolicy);
            idsList.AddRange(this.RequestInPolicy);
            idsList.AddRange(this.RequestOutOfPolicy);

            foreach (string id in idsList)
            {
                // Null or empty entries inside the arrays survive the AddRange calls and are
                // filtered out only here.
                if (!string.IsNullOrEmpty(id)) objectReferenceProvider.AddApiSpecificObjectId(id);
            }
        }
        #endregion

        /// <summary>
        /// One enum converter, built for the CalendarProcessingFlags type, is shared by every
        /// instance and attached to AutomateProcessing in the constructor.
        /// </summary>
        private static readonly EnumPSPropertyConverter CalendarProcessingFlagsConverter = new EnumPSPropertyConverter(typeof(CalendarProcessingFlags));
    }
}
