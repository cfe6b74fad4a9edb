/*
 * Builds DateRangeDto values for today, yesterday, this or last week, last month, and the last
 * given number of days.
 */
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.Utils
{
	public interface IDateRangeUtils
	{
		DateRangeDto GetToday();

		DateRangeDto GetYesterday();

		DateRangeDto GetThisWeek();

		DateRangeDto GetLastWeek();

		DateRangeDto GetLastMonth();

		DateRangeDto GetLastDays(int days);
	}
}
