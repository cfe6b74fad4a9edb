/*
 * Adds the booking settings of a room or equipment mailbox to the inherited mailbox parameters.
 * The constructor registers 25 entries in the inherited Parameters collection, each under one of
 * the name constants below and each built with its directory attribute name. Every public property
 * looks its entry up by that name, casts it to the concrete parameter type and reads or writes
 * Value, or reads or writes the entry's ModificationEnabled flag. The four mode settings are kept
 * as int parameters and converted to and from their enums at the property boundary. Internal
 * members expose the raw ValueInternal of some entries and record last-known modes through
 * DefaultValue.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// The Exchange parameters of a resource (room or equipment) mailbox: the mailbox parameters and
	/// the resource booking settings, each an entry of the inherited Parameters collection bound to its
	/// directory attribute.
	/// </summary>
	[Serializable]
	public class AdmExchangeResourceMailboxParameters : AdmExchangeMailboxParameters, IAdmExchangeResourceMailboxParameters
	{
		#region Constants

		/// <summary>
		/// These names are the keys into Parameters. The constructor and every accessor use the
		/// same constant, so renaming one changes the key everywhere in this class at once, while
		/// the attribute names stay in the constructor only.
		/// </summary>
		private const string ResourceCapacityName = "ResourceCapacity";
		private const string ForwardRequestsToDelegatesName = "ForwardRequestsToDelegates";
		private const string AllowRecurringMeetingsName = "AllowRecurringMeetings";
		private const string AllowConflictsName = "AllowConflicts";
		private const string ScheduleOnlyDuringWorkHoursName = "ScheduleOnlyDuringWorkHours";
		private const string EnforceSchedulingHorizonName = "EnforceSchedulingHorizon";
		private const string SendOrganizerInfoOnRequestDeclinedName = "SendOrganizerInfoOnRequestDeclined";
		private const string DeleteAttachmentsName = "DeleteAttachments";
		private const string DeleteCommentsName = "DeleteComments";
		private const string DeleteSubjectName = "DeleteSubject";
		private const string DeleteNonCalendarItemsName = "DeleteNonCalendarItems";
		private const string AddOrganizerToSubjectName = "AddOrganizerToSubject";
		private const string RemovePrivatePropertyName = "RemovePrivateProperty";
		private const string TentativePendingApprovalName = "TentativePendingApproval";
		private const string BookingWindowInDaysName = "BookingWindowInDays";
		private const string MaximumDurationInMinutesName = "MaximumDurationInMinutes";
		private const string MeetingOrganizerReplyName = "MeetingOrganizerReply";
		private const string ResourceDelegatesName = "ResourceDelegates";
		private const string InPolicyBookFromName = "InPolicyBookFrom";
		private const string InPolicyRequestFromName = "InPolicyRequestFrom";
		private const string OutPolicyRequestFromName = "OutPolicyRequestFrom";
		private const string InPolicyRequestsProcessingModeName = "InPolicyRequestsProcessingMode";
		private const string InPolicyBookFromModeName = "InPolicyBookFromMode";
		private const string InPolicyRequestFromModeName = "InPolicyRequestFromMode";
		private const string OutPolicyRequestFromModeName = "OutPolicyRequestFromMode";

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="exchangeVersionArg">Minimum Exchange version that will always supports the parameters</param>
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		public AdmExchangeResourceMailboxParameters(ADM_EXCHANGE_VERSION exchangeVersionArg)
			: base(exchangeVersionArg)
		{
			// The base constructor has run by this point, so these entries are added after the
			// ones the base class registers. An accessor below only works for a key added here.
			// ResourceCapacity is the only entry bound to an attribute name without the "adm-"
			// prefix.
			Parameters.Add(ResourceCapacityName, new IntValueExchangeParameter("msExchResourceCapacity"));
			// Thirteen entries, from here through TentativePendingApproval, are
			// BooleanValueExchangeParameter. Their property getters cast to that type, so changing
			// the type here without changing the matching cast makes the accessor throw
			// InvalidCastException.
			Parameters.Add(ForwardRequestsToDelegatesName, new BooleanValueExchangeParameter("adm-MsExchForwardRequestsToDelegates"));
			Parameters.Add(AllowRecurringMeetingsName, new BooleanValueExchangeParameter("adm-MsExchAllowRecurringMeetings"));
			Parameters.Add(AllowConflictsName, new BooleanValueExchangeParameter("adm-MsExchAllowConflicts"));
			Parameters.Add(ScheduleOnlyDuringWorkHoursName, new BooleanValueExchangeParameter("adm-MsExchScheduleOnlyDuringWorkHours"));
			Parameters.Add(EnforceSchedulingHorizonName, new BooleanValueExchangeParameter("adm-MsExchEnforceSchedulingHorizon"));
			Parameters.Add(SendOrganizerInfoOnRequestDeclinedName, new BooleanValueExchangeParameter("adm-MsExchSendOrganizerInfoOnRequestDeclined"));
			Parameters.Add(DeleteAttachmentsName, new BooleanValueExchangeParameter("adm-MsExchDeleteAttachments"));
			Parameters.Add(DeleteCommentsName, new BooleanValueExchangeParameter("adm-MsExchDeleteComments"));
			Parameters.Add(DeleteSubjectName, new BooleanValueExchangeParameter("adm-MsExchDeleteSubject"));
			Parameters.Add(DeleteNonCalendarItemsName, new BooleanValueExchangeParameter("adm-MsExchDeleteNonCalendarItems"));
			Parameters.Add(AddOrganizerToSubjectName, new BooleanValueExchangeParameter("adm-MsExchAddOrganizerToSubject"));
			Parameters.Add(RemovePrivatePropertyName, new BooleanValueExchangeParameter("adm-MsExchRemovePrivateProperty"));
			Parameters.Add(TentativePendingApprovalName, new BooleanValueExchangeParameter("adm-MsExchTentativePendingApproval"));
			// BookingWindowInDays and MaximumDurationInMinutes are plain int parameters, like
			// ResourceCapacity above.
			Parameters.Add(BookingWindowInDaysName, new IntValueExchangeParameter("adm-MsExchBookingWindowInDays"));
			Parameters.Add(MaximumDurationInMinutesName, new IntValueExchangeParameter("adm-MsExchMaximumDurationInMinutes"));
			// This is the only string-valued entry in this class.
			Parameters.Add(MeetingOrganizerReplyName, new StringValueExchangeParameter("adm-MsExchMeetingOrganizerReply"));
			// Four entries hold lists of object references: the delegates and the three policy
			// lists. They are read as IAdmObjectReferenceModificationCollection publicly and as
			// AdmObjectReferenceModificationCollection internally.
			Parameters.Add(ResourceDelegatesName, new AdmObjectReferencesValueParameter("adm-MsExchResourceDelegates"));
			Parameters.Add(InPolicyBookFromName, new AdmObjectReferencesValueParameter("adm-MsExchInPolicyBookFrom"));
			Parameters.Add(InPolicyRequestFromName, new AdmObjectReferencesValueParameter("adm-MsExchInPolicyRequestFrom"));
			Parameters.Add(OutPolicyRequestFromName, new AdmObjectReferencesValueParameter("adm-MsExchOutPolicyRequestFrom"));
			// The four modes are stored as ints. Their properties cast to and from
			// ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM or ADM_EXCHANGE_SELECTITEMSMODE_ENUM, so
			// the parameter itself knows nothing of the enum.
			Parameters.Add(InPolicyRequestsProcessingModeName, new IntValueExchangeParameter("adm-MsExchInPolicyRequestsProcessingMode"));
			Parameters.Add(InPolicyBookFromModeName, new IntValueExchangeParameter("adm-MsExchInPolicyBookFromMode"));
			Parameters.Add(InPolicyRequestFromModeName, new IntValueExchangeParameter("adm-MsExchInPolicyRequestFromMode"));
			Parameters.Add(OutPolicyRequestFromModeName, new IntValueExchangeParameter("adm-MsExchOutPolicyRequestFromMode"));
		}

		#endregion

		#region IAdmExchangeResourceMailboxParameters Members

		/// <summary>
		/// Gets or sets the int Value of the entry registered under ResourceCapacityName, cast to
		/// IntValueExchangeParameter.
		/// </summary>
		public int ResourceCapacity
		{
			get { return ((IntValueExchangeParameter)Parameters[ResourceCapacityName]).Value; }
			set { ((IntValueExchangeParameter)Parameters[ResourceCapacityName]).Value = value; }
		}

		/// <summary>
		/// ModificationEnabled is reached without a cast, so it belongs to the type the Parameters
		/// indexer returns. Every ...ModificationEnabled property below follows this shape for its
		/// own key.
		/// </summary>
		public bool ResourceCapacityModificationEnabled
		{
			get { return Parameters[ResourceCapacityName].ModificationEnabled; }
			set { Parameters[ResourceCapacityName].ModificationEnabled = value; }
		}

		/// <summary>
		/// From here through TentativePendingApproval, each value property is the same lookup and
		/// cast to BooleanValueExchangeParameter. The only difference is the key, so a wrong
		/// constant in one accessor silently reads another setting.
		/// </summary>
		public bool ForwardRequestsToDelegates
		{
			get { return ((BooleanValueExchangeParameter)Parameters[ForwardRequestsToDelegatesName]).Value; }
			set { ((BooleanValueExchangeParameter)Parameters[ForwardRequestsToDelegatesName]).Value = value; }
		}

		public bool ForwardRequestsToDelegatesModificationEnabled
		{
			get { return Parameters[ForwardRequestsToDelegatesName].ModificationEnabled; }
			set { Parameters[ForwardRequestsToDelegatesName].ModificationEnabled = value; }
		}

		public bool AllowRecurringMeetings
		{
			get { return ((BooleanValueExchangeParameter)Parameters[AllowRecurringMeetingsName]).Value; }
			set { ((BooleanValueExchangeParameter)Parameters[AllowRecurringMeetingsName]).Value = value; }
		}

		public bool AllowRecurringMeetingsModificationEnabled
		{
			get { return Parameters[AllowRecurringMeetingsName].ModificationEnabled; }
			set { Parameters[AllowRecurringMeetingsName].ModificationEnabled = value; }
		}

		public bool AllowConflicts
		{
			get { return ((BooleanValueExchangeParameter)Parameters[AllowConflictsName]).Value; }
			set { ((BooleanValueExchangeParameter)Parameters[AllowConflictsName]).Value = value; }
		}

		public bool AllowConflictsModificationEnabled
		{
			get { return Parameters[AllowConflictsName].ModificationEnabled; }
			set { Parameters[AllowConflictsName].ModificationEnabled = value; }
		}

		public bool ScheduleOnlyDuringWorkHours
		{
			get { return ((BooleanValueExchangeParameter)Parameters[ScheduleOnlyDuringWorkHoursName]).Value; }
			set { ((BooleanValueExchangeParameter)Parameters[ScheduleOnlyDuringWorkHoursName]).Value = value; }
		}

		public bool ScheduleOnlyDuringWorkHoursModificationEnabled
		{
			get { return Parameters[ScheduleOnlyDuringWorkHoursName].ModificationEnabled; }
			set { Parameters[ScheduleOnlyDuringWorkHoursName].ModificationEnabled = value; }
		}

		public bool EnforceSchedulingHorizon
		{
			get { return ((BooleanValueExchangeParameter)Parameters[EnforceSchedulingHorizonName]).Value; }
			set { ((BooleanValueExchangeParameter)Parameters[EnforceSchedulingHorizonName]).Value = value; }
		}

		public bool EnforceSchedulingHorizonModificationEnabled
		{
			get { return Parameters[EnforceSchedulingHorizonName].ModificationEnabled; }
			set { Parameters[EnforceSchedulingHorizonName].ModificationEnabled = value; }
		}

		public bool SendOrganizerInfoOnRequestDeclined
		{
			get { return ((BooleanValueExchangeParameter)Parameters[SendOrganizerInfoOnRequestDeclinedName]).Value; }
			set { ((BooleanValueExchangeParameter)Parameters[SendOrganizerInfoOnRequestDeclinedName]).Value = value; }
		}

		public bool SendOrganizerInfoOnRequestDeclinedModificationEnabled
		{
			get { return Parameters[SendOrganizerInfoOnRequestDeclinedName].ModificationEnabled; }
			set { Parameters[SendOrganizerInfoOnRequestDeclinedName].ModificationEnabled = value; }
		}

		public bool DeleteAttachments
		{
			get { return ((BooleanValueExchangeParameter)Parameters[DeleteAttachmentsName]).Value; }
			set { ((BooleanValueExchangeParameter)Parameters[DeleteAttachmentsName]).Value = value; }
		}

		public bool DeleteAttachmentsModificationEnabled
		{
			get { return Parameters[DeleteAttachmentsName].ModificationEnabled; }
			set { Parameters[DeleteAttachmentsName].ModificationEnabled = value; }
		}

		public bool DeleteComments
		{
			get { return ((BooleanValueExchangeParameter)Parameters[DeleteCommentsName]).Value; }
			set { ((BooleanValueExchangeParameter)Parameters[DeleteCommentsName]).Value = value; }
		}

		public bool DeleteCommentsModificationEnabled
		{
			get { return Parameters[DeleteCommentsName].ModificationEnabled; }
			set { Parameters[DeleteCommentsName].ModificationEnabled = value; }
		}

		public bool DeleteSubject
		{
			get { return ((BooleanValueExchangeParameter)Parameters[DeleteSubjectName]).Value; }
			set { ((BooleanValueExchangeParameter)Parameters[DeleteSubjectName]).Value = value; }
		}

		public bool DeleteSubjectModificationEnabled
		{
			get { return Parameters[DeleteSubjectName].ModificationEnabled; }
			set { Parameters[DeleteSubjectName].ModificationEnabled = value; }
		}

		public bool DeleteNonCalendarItems
		{
			get { return ((BooleanValueExchangeParameter)Parameters[DeleteNonCalendarItemsName]).Value; }
			set { ((BooleanValueExchangeParameter)Parameters[DeleteNonCalendarItemsName]).Value = value; }
		}

		public bool DeleteNonCalendarItemsModificationEnabled
		{
			get { return Parameters[DeleteNonCalendarItemsName].ModificationEnabled; }
			set { Parameters[DeleteNonCalendarItemsName].ModificationEnabled = value; }
		}

		public bool AddOrganizerToSubject
		{
			get { return ((BooleanValueExchangeParameter)Parameters[AddOrganizerToSubjectName]).Value; }
			set { ((BooleanValueExchangeParameter)Parameters[AddOrganizerToSubjectName]).Value = value; }
		}

		public bool AddOrganizerToSubjectModificationEnabled
		{
			get { return Parameters[AddOrganizerToSubjectName].ModificationEnabled; }
			set { Parameters[AddOrganizerToSubjectName].ModificationEnabled = value; }
		}

		public bool RemovePrivateProperty
		{
			get { return ((BooleanValueExchangeParameter)Parameters[RemovePrivatePropertyName]).Value; }
			set { ((BooleanValueExchangeParameter)Parameters[RemovePrivatePropertyName]).Value = value; }
		}

		public bool RemovePrivatePropertyModificationEnabled
		{
			get { return Parameters[RemovePrivatePropertyName].ModificationEnabled; }
			set { Parameters[RemovePrivatePropertyName].ModificationEnabled = value; }
		}

		public bool TentativePendingApproval
		{
			get { return ((BooleanValueExchangeParameter)Parameters[TentativePendingApprovalName]).Value; }
			set { ((BooleanValueExchangeParameter)Parameters[TentativePendingApprovalName]).Value = value; }
		}

		public bool TentativePendingApprovalModificationEnabled
		{
			get { return Parameters[TentativePendingApprovalName].ModificationEnabled; }
			set { Parameters[TentativePendingApprovalName].ModificationEnabled = value; }
		}

		/// <summary>
		/// The number is passed to the parameter as it is. No range check happens here, so a
		/// negative or zero number of days reaches the parameter unchanged.
		/// </summary>
		public int BookingWindowInDays
		{
			get { return ((IntValueExchangeParameter)Parameters[BookingWindowInDaysName]).Value; }
			set { ((IntValueExchangeParameter)Parameters[BookingWindowInDaysName]).Value = value; }
		}

		public bool BookingWindowInDaysModificationEnabled
		{
			get { return Parameters[BookingWindowInDaysName].ModificationEnabled; }
			set { Parameters[BookingWindowInDaysName].ModificationEnabled = value; }
		}

		/// <summary>
		/// As with the booking window, any int, including 0 or a negative number, is stored without
		/// checks in this class.
		/// </summary>
		public int MaximumDurationInMinutes
		{
			get { return ((IntValueExchangeParameter)Parameters[MaximumDurationInMinutesName]).Value; }
			set { ((IntValueExchangeParameter)Parameters[MaximumDurationInMinutesName]).Value = value; }
		}

		public bool MaximumDurationInMinutesModificationEnabled
		{
			get { return Parameters[MaximumDurationInMinutesName].ModificationEnabled; }
			set { Parameters[MaximumDurationInMinutesName].ModificationEnabled = value; }
		}

		/// <summary>
		/// The string goes to the parameter as given, so null or an empty reply is not changed
		/// here.
		/// </summary>
		public string MeetingOrganizerReply
		{
			get { return ((StringValueExchangeParameter)Parameters[MeetingOrganizerReplyName]).Value; }
			set { ((StringValueExchangeParameter)Parameters[MeetingOrganizerReplyName]).Value = value; }
		}

		public bool MeetingOrganizerReplyModificationEnabled
		{
			get { return Parameters[MeetingOrganizerReplyName].ModificationEnabled; }
			set { Parameters[MeetingOrganizerReplyName].ModificationEnabled = value; }
		}

		/// <summary>
		/// The getter returns the collection object the parameter holds, typed as the public
		/// interface. The setter hands the given interface object to the parameter's Value.
		/// </summary>
		public IAdmObjectReferenceModificationCollection ResourceDelegates
		{
			get { return ((AdmObjectReferencesValueParameter)Parameters[ResourceDelegatesName]).Value; }
			set { ((AdmObjectReferencesValueParameter)Parameters[ResourceDelegatesName]).Value = value; }
		}

		public bool ResourceDelegatesModificationEnabled
		{
			get { return Parameters[ResourceDelegatesName].ModificationEnabled; }
			set { Parameters[ResourceDelegatesName].ModificationEnabled = value; }
		}

		/// <summary>
		/// The same pattern as ResourceDelegates applies here and to the two request lists below,
		/// each under its own key.
		/// </summary>
		public IAdmObjectReferenceModificationCollection InPolicyBookFrom
		{
			get { return ((AdmObjectReferencesValueParameter)Parameters[InPolicyBookFromName]).Value; }
			set { ((AdmObjectReferencesValueParameter)Parameters[InPolicyBookFromName]).Value = value; }
		}

		public bool InPolicyBookFromModificationEnabled
		{
			get { return Parameters[InPolicyBookFromName].ModificationEnabled; }
			set { Parameters[InPolicyBookFromName].ModificationEnabled = value; }
		}

		public IAdmObjectReferenceModificationCollection InPolicyRequestFrom
		{
			get { return ((AdmObjectReferencesValueParameter)Parameters[InPolicyRequestFromName]).Value; }
			set { ((AdmObjectReferencesValueParameter)Parameters[InPolicyRequestFromName]).Value = value; }
		}

		public bool InPolicyRequestFromModificationEnabled
		{
			get { return Parameters[InPolicyRequestFromName].ModificationEnabled; }
			set { Parameters[InPolicyRequestFromName].ModificationEnabled = value; }
		}

		public IAdmObjectReferenceModificationCollection OutPolicyRequestFrom
		{
			get { return ((AdmObjectReferencesValueParameter)Parameters[OutPolicyRequestFromName]).Value; }
			set { ((AdmObjectReferencesValueParameter)Parameters[OutPolicyRequestFromName]).Value = value; }
		}

		public bool OutPolicyRequestFromModificationEnabled
		{
			get { return Parameters[OutPolicyRequestFromName].ModificationEnabled; }
			set { Parameters[OutPolicyRequestFromName].ModificationEnabled = value; }
		}

		/// <summary>
		/// The cast from int to the enum does not check that the number is a defined member. If the
		/// parameter holds 7 and no member has value 7, the getter still returns
		/// (ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM)7 without error.
		/// </summary>
		public ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM InPolicyRequestsProcessingMode
		{
			get { return (ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM)((IntValueExchangeParameter)Parameters[InPolicyRequestsProcessingModeName]).Value; }
			set { ((IntValueExchangeParameter)Parameters[InPolicyRequestsProcessingModeName]).Value = (int)value; }
		}

		/// <summary>
		/// This property and InPolicyRequestsProcessingModeModificationEnabled read and write one
		/// flag under one key. Setting this to true and then the other to false leaves both
		/// returning false.
		/// </summary>
		public bool InPolicyRequestsProcessingModificationEnabled
		{
			get { return Parameters[InPolicyRequestsProcessingModeName].ModificationEnabled; }
			set { Parameters[InPolicyRequestsProcessingModeName].ModificationEnabled = value; }
		}

		/// <summary>
		/// The same flag as <see cref="InPolicyRequestsProcessingModificationEnabled"/>.
		/// </summary>
		public bool InPolicyRequestsProcessingModeModificationEnabled
		{
			get { return Parameters[InPolicyRequestsProcessingModeName].ModificationEnabled; }
			set { Parameters[InPolicyRequestsProcessingModeName].ModificationEnabled = value; }
		}

		/// <summary>
		/// Three modes share ADM_EXCHANGE_SELECTITEMSMODE_ENUM and differ only by key. Swapping two
		/// constants between these properties would exchange their stored values with no type
		/// error.
		/// </summary>
		public ADM_EXCHANGE_SELECTITEMSMODE_ENUM InPolicyBookFromMode
		{
			get { return (ADM_EXCHANGE_SELECTITEMSMODE_ENUM)((IntValueExchangeParameter)Parameters[InPolicyBookFromModeName]).Value; }
			set { ((IntValueExchangeParameter)Parameters[InPolicyBookFromModeName]).Value = (int)value; }
		}

		public bool InPolicyBookFromModeModificationEnabled
		{
			get { return Parameters[InPolicyBookFromModeName].ModificationEnabled; }
			set { Parameters[InPolicyBookFromModeName].ModificationEnabled = value; }
		}

		public ADM_EXCHANGE_SELECTITEMSMODE_ENUM InPolicyRequestFromMode
		{
			get { return (ADM_EXCHANGE_SELECTITEMSMODE_ENUM)((IntValueExchangeParameter)Parameters[InPolicyRequestFromModeName]).Value; }
			set { ((IntValueExchangeParameter)Parameters[InPolicyRequestFromModeName]).Value = (int)value; }
		}

		public bool InPolicyRequestFromModeModificationEnabled
		{
			get { return Parameters[InPolicyRequestFromModeName].ModificationEnabled; }
			set { Parameters[InPolicyRequestFromModeName].ModificationEnabled = value; }
		}

		public ADM_EXCHANGE_SELECTITEMSMODE_ENUM OutPolicyRequestFromMode
		{
			get { return (ADM_EXCHANGE_SELECTITEMSMODE_ENUM)((IntValueExchangeParameter)Parameters[OutPolicyRequestFromModeName]).Value; }
			set { ((IntValueExchangeParameter)Parameters[OutPolicyRequestFromModeName]).Value = (int)value; }
		}

		public bool OutPolicyRequestFromModeModificationEnabled
		{
			get { return Parameters[OutPolicyRequestFromModeName].ModificationEnabled; }
			set { Parameters[OutPolicyRequestFromModeName].ModificationEnabled = value; }
		}

		#endregion

		#region Additional properties for internal usage

		/// <summary>
		/// The nullable value tells "not set" apart from a capacity of 0.
		/// </summary>
		internal int? ResourceCapacityInternal
		{
			// The getter and setter work on ValueInternal rather than Value, so code in this
			// assembly can read or clear the capacity as null, which the int ResourceCapacity
			// property cannot express.
			get { return ((IntValueExchangeParameter)Parameters[ResourceCapacityName]).ValueInternal; }
			set { ((IntValueExchangeParameter)Parameters[ResourceCapacityName]).ValueInternal = value; }
		}

		/// <summary>
		/// These internal properties give the concrete AdmObjectReferenceModificationCollection
		/// through ValueInternal, while the public ones above use the interface type through Value.
		/// </summary>
		internal AdmObjectReferenceModificationCollection ResourceDelegatesInternal
		{
			get { return ((AdmObjectReferencesValueParameter)Parameters[ResourceDelegatesName]).ValueInternal; }
			set { ((AdmObjectReferencesValueParameter)Parameters[ResourceDelegatesName]).ValueInternal = value; }
		}

		internal AdmObjectReferenceModificationCollection InPolicyBookFromInternal
		{
			get { return ((AdmObjectReferencesValueParameter)Parameters[InPolicyBookFromName]).ValueInternal; }
			set { ((AdmObjectReferencesValueParameter)Parameters[InPolicyBookFromName]).ValueInternal = value; }
		}

		internal AdmObjectReferenceModificationCollection InPolicyRequestFromInternal
		{
			get { return ((AdmObjectReferencesValueParameter)Parameters[InPolicyRequestFromName]).ValueInternal; }
			set { ((AdmObjectReferencesValueParameter)Parameters[InPolicyRequestFromName]).ValueInternal = value; }
		}

		internal AdmObjectReferenceModificationCollection OutPolicyRequestFromInternal
		{
			get { return ((AdmObjectReferencesValueParameter)Parameters[OutPolicyRequestFromName]).ValueInternal; }
			set { ((AdmObjectReferencesValueParameter)Parameters[OutPolicyRequestFromName]).ValueInternal = value; }
		}

		/// <summary>
		/// Records the mode read from the directory, as the default value of its parameter, so that a
		/// later change can be compared against it.
		/// </summary>
		internal void SetLastKnownInPolicyRequestsProcessingMode(ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM mode)
		{
			// The enum is cast to int before it is stored, matching the IntValueExchangeParameter
			// the constructor registered under this key. Value is left untouched, so only the
			// default changes.
			Parameters[InPolicyRequestsProcessingModeName].DefaultValue = (int)mode;
		}

		/// <summary>
		/// Records the mode for the InPolicyBookFromMode entry in the same way, through its
		/// DefaultValue rather than its Value.
		/// </summary>
		internal void SetLastKnownInPolicyBookFromMode(ADM_EXCHANGE_SELECTITEMSMODE_ENUM mode)
		{
			Parameters[InPolicyBookFromModeName].DefaultValue = (int)mode;
		}

		/// <summary>
		/// Does the same for the InPolicyRequestFromMode entry.
		/// </summary>
		internal void SetLastKnownInPolicyRequestFromMode(ADM_EXCHANGE_SELECTITEMSMODE_ENUM mode)
		{
			Parameters[InPolicyRequestFromModeName].DefaultValue = (int)mode;
		}

		/// <summary>
		/// Does the same for the OutPolicyRequestFromMode entry. Each of the four setters touches
		/// only its own key.
		/// </summary>
		internal void SetLastKnownOutPolicyRequestFromMode(ADM_EXCHANGE_SELECTITEMSMODE_ENUM mode)
		{
			Parameters[OutPolicyRequestFromModeName].DefaultValue = (int)mode;
		}

		#endregion
	}
}
