/*
 * Computes preset date ranges for today, yesterday, this week, last week, last month and the last
 * N days. Each method takes the current UTC time and converts it into the request's time zone. It
 * derives the period boundaries as local times, then converts them back to UTC. Except for
 * GetLastDays, boundaries fall on local midnight and To equals the start of the following period,
 * e.g. today runs from local 00:00 to the next day's 00:00.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Utils {
	/// <inheritdoc />
	[ServiceRegistration(typeof(IDateRangeUtils))]
	public class DateRangeUtils : IDateRangeUtils {
		private readonly HttpRequestState requestState;
		private readonly ITimeZoneInfoProvider timeZoneProvider;

		/// <summary>
		/// Constructor keeps input values for further using.
		/// </summary>
		public DateRangeUtils(HttpRequestState requestState, ITimeZoneInfoProvider timeZoneProvider) {
			this.requestState = requestState;
			this.timeZoneProvider = timeZoneProvider;
		}

		/// <inheritdoc />
		public DateRangeDto GetToday() {
			var timeZoneInfo = GetTimeZone();

			// Get current day.
			var nowLocalTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZoneInfo);
			// Truncating to .Date gives local midnight of the current day.
			var start = nowLocalTime.Date;

			// Return values in UTC.
			return new DateRangeDto {
				From = TimeZoneInfo.ConvertTimeToUtc(
					start,
					timeZoneInfo
				),
				To = TimeZoneInfo.ConvertTimeToUtc(start.AddDays(1), timeZoneInfo)
			};
		}

		/// <inheritdoc />
		public DateRangeDto GetYesterday() {
			var timeZoneInfo = GetTimeZone();

			// Get current day.
			var nowLocalTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZoneInfo);
			// Today's midnight is the end of yesterday, and one day earlier is its start.
			var end = nowLocalTime.Date;

			// Return values in UTC.
			return new DateRangeDto {
				From = TimeZoneInfo.ConvertTimeToUtc(
					end.AddDays(-1),
					timeZoneInfo
				),
				To = TimeZoneInfo.ConvertTimeToUtc(end, timeZoneInfo)
			};
		}

		/// <inheritdoc />
		public DateRangeDto GetThisWeek() {
			var timeZoneInfo = GetTimeZone();

			// Get current day.
			var nowLocalTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZoneInfo);
			// The week start follows the current culture, so the same instant can fall into
			// different weeks for Monday-first and Sunday-first cultures.
			var start = GetStartOfWeek(nowLocalTime, CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
			var end = start.AddDays(7);

			// Return values in UTC.
			return new DateRangeDto {
				From = TimeZoneInfo.ConvertTimeToUtc(
					start,
					timeZoneInfo
				),
				To = TimeZoneInfo.ConvertTimeToUtc(end, timeZoneInfo)
			};
		}

		/// <inheritdoc />
		public DateRangeDto GetLastWeek() {
			var timeZoneInfo = GetTimeZone();

			// Get current day.
			var nowLocalTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZoneInfo);
			var statOfCurrentWeek = GetStartOfWeek(nowLocalTime, CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
			// Last week spans the seven days that end where the current week starts.
			var start = statOfCurrentWeek.AddDays(-7);
			var end = statOfCurrentWeek;

			// Return values in UTC.
			return new DateRangeDto {
				From = TimeZoneInfo.ConvertTimeToUtc(
					start,
					timeZoneInfo
				),
				To = TimeZoneInfo.ConvertTimeToUtc(end, timeZoneInfo)
			};
		}

		/// <inheritdoc />
		public DateRangeDto GetLastMonth() {
			var timeZoneInfo = GetTimeZone();

			// Get current day.
			var nowLocalTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZoneInfo);
			// Example: on 15 March the new value is 1 March at 00:00.
			var startOfThisMonth = new DateTime(nowLocalTime.Year, nowLocalTime.Month, 1);

			// Because this starts from the 1st, it lands on the 1st of the previous month,
			// including across a year boundary: 1 January gives 1 December of the prior year.
			var start = startOfThisMonth.AddMonths(-1);
			var end = startOfThisMonth;

			// Return values in UTC.
			return new DateRangeDto {
				From = TimeZoneInfo.ConvertTimeToUtc(
					start,
					timeZoneInfo
				),
				To = TimeZoneInfo.ConvertTimeToUtc(end, timeZoneInfo)
			};
		}

		/// <inheritdoc />
		public DateRangeDto GetLastDays(int days) {
			var timeZoneInfo = GetTimeZone();

			// Obtain both local date to and date from.
			var nowLocalTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZoneInfo);
			// Unlike the other ranges, this one is not aligned to midnight. With days = 7 at 10:30
			// on the 15th, it runs from 10:30 on the 8th to 10:30 on the 15th; the value of days
			// is not checked.
			var end = nowLocalTime;
			var start = end.AddDays(-days);

			// Return values in UTC.
			return new DateRangeDto {
				From = TimeZoneInfo.ConvertTimeToUtc(
					start,
					timeZoneInfo
				),
				To = TimeZoneInfo.ConvertTimeToUtc(end, timeZoneInfo)
			};
		}

		private TimeZoneInfo GetTimeZone() {
			// A time zone set on the request is resolved through the provider; without one, the
			// server's local zone is used.
			return requestState.TimeZoneInfo != null
				? timeZoneProvider.GetTimeZoneInfo(requestState.TimeZoneInfo)
				: TimeZoneInfo.Local;
		}

		private static DateTime GetStartOfWeek(DateTime value, DayOfWeek startOfWeek) {
			// Adding 7 keeps the difference non-negative before the modulo. For a Wednesday with a
			// Monday week start, (7 + 2) % 7 = 2; for a Sunday, (7 - 1) % 7 = 6, which steps back
			// six days to Monday.
			var diff = (7 + (value.DayOfWeek - startOfWeek)) % 7;
			// .Date drops the time of day, so the week starts at local midnight.
			return value.AddDays(-1 * diff).Date;
		}
	}
}
