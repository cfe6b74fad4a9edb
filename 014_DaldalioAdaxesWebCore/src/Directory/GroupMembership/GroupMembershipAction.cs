/*
 * Enums for group membership kind, weekdays as bit values, and schedule recurrence patterns.
 */
using System.Security.Cryptography;
using Daldalio.Adaxes.Remoting;

namespace Daldalio.Adaxes.Web.Core.Directory.GroupMembership
{
	public enum GroupMembershipType
	{
		Assigned,
		RuleBased
	}

	/// <summary>
	/// Each day is a distinct bit, so Monday with Friday is 2 | 32 = 34.
	/// </summary>
	public enum DaysOfWeekType
	{
		Sunday = 1,
		Monday = 1 << 1,
		Tuesday = 1 << 2,
		Wednesday = 1 << 3,
		Thursday = 1 << 4,
		Friday = 1 << 5,
		Saturday = 1 << 6,
	}

	public enum RecurrencePatternType
	{
		None,
		Once,
		Hourly,
		Daily,
		Weekly,
		Monthly,
		Minutely,
	}


}
