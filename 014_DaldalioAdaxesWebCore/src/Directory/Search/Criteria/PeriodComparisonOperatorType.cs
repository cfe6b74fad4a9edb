/*
 * Two comparisons for period criteria: less than or more than.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Criteria
{
	public enum PeriodComparisonOperatorType
	{
		LessThan,
		MoreThan
	}
}
