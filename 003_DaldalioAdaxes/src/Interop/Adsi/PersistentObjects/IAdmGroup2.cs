/*
 * Extends the group interface with rule-driven membership: a membership type, rules and an update
 * schedule. It adds read-only time, duration and status of the last update, and methods to check
 * for a running update or start one now.
 */
using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{  
	[ComVisible(true)]
	[Guid("599DBE45-D6D4-4579-8113-45F79AEFC68A")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IAdmGroup2 : IAdmGroup
	{
		#region Public Properties

		ADM_GROUPMEMBERSHIPTYPE_ENUM MembershipType { get; set; }

		Daldalio.Adaxes.Interop.Adsi.BusinessUnits.IAdmBusinessUnitMembershipRules MembershipRules { get; set; }

		Daldalio.Adaxes.Interop.Adsi.ScheduledTasks.IAdmRecurrencePattern MembershipUpdateSchedule { get; set; }

		DateTime MembershipLastUpdateDateUtc { get; }

		TimeSpan MembershipLastUpdateDuration { get; }

		IAdmUpdateGroupMembersStatus UpdateStatus { get; }

		#endregion
			
		#region Public Methods

		bool IsGroupMembershipUpdating();

		void UpdateMembershipNow();

		void PingIAdmGroup2();

		#endregion
	}
}
