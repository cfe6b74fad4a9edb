/*
 * Approval request time filters; members have implicit values 0 to 7, so reordering them changes
 * those values.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests
{
	public enum ApprovalRequestTimePeriod
	{
		AllTime,
		Today,
		Yesterday,
		ThisWeek,
		LastWeek,
		LastMonth,
		Last30Days,
		DateRange
	}
}
