using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.BusinessUnits.MembershipRule;

namespace Daldalio.Adaxes.Web.Core.Directory.Dto
{
	/// <summary>
	/// Represents membership type and corresponding configuration.
	/// </summary>
	public class MembershipTypeInfoDto
	{
		/// <summary>
		/// Gets or sets membership type.
		/// </summary>
		public GroupMembershipType? MembershipType
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets membership rules configuration.
		/// </summary>
		public BusinessUnitMembershipRule[] MembershipRules
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets update schedule.
		/// </summary>
		public RecurrencePatternDto UpdateSchedule
		{
			get;
			set;
		}
	}
}
