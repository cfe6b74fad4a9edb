using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits.MembershipRule;

namespace Daldalio.Adaxes.Web.Core.Directory.GroupMembership
{
	/// <summary>
	/// Information about group membership type.
	/// </summary>
	public class MembershipTypeInfo
	{
		/// <summary>
		/// All three values are stored as passed with no null checks. The type is nullable, and the
		/// rules array is returned by reference, so a caller's edits show through here.
		/// </summary>
		private GroupMembershipType? membershipType;
		private BusinessUnitMembershipRule[] membershipRules;
		private RecurrencePattern updateSchedule;

		/// <summary>
		/// Creates a new instance of <see cref="MembershipTypeInfo"/> class.
		/// </summary>
		public MembershipTypeInfo(GroupMembershipType? membershipType, BusinessUnitMembershipRule[] membershipRules,
			RecurrencePattern updateSchedule) => (this.membershipType, this.membershipRules, this.updateSchedule) =
			(membershipType, membershipRules, updateSchedule);

		/// <summary>
		/// Gets group membership type of the managed object.
		/// </summary>
		public GroupMembershipType? MembershipType => this.membershipType;

		/// <summary>
		/// Gets group membership rules.
		/// </summary>
		/// <remarks>
		/// If current membership type of the managed object is dynamic this property returns the membership rules,
		/// which defines members of the managed object.
		/// </remarks>
		public BusinessUnitMembershipRule[] MembershipRules => this.membershipRules;

		/// <summary>
		/// Gets group membership update schedule.
		/// </summary>
		/// <remarks>
		/// If current membership type of the managed object is dynamic this property returns the membership update
		/// schedule configuration.
		/// </remarks>
		public RecurrencePattern UpdateSchedule => this.updateSchedule;
	}
}
