/*
 * Computes a schedule's next run time by converting the DTO pattern, with the client time zone,
 * into the directory pattern object and letting that object calculate the time.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Infrastructure.Utils
{
	[ServiceRegistration(typeof(IRecurrencePatternUtils))]
	public class RecurrencePatternUtils : IRecurrencePatternUtils
	{
		private readonly IAdsiConvert adsiConvert;
		private readonly IClientTimeZone timeZone;

		public RecurrencePatternUtils(IAdsiConvert adsiConvert, IClientTimeZone timeZone)
		{
			ExceptionHelper.ThrowIfNull(adsiConvert, nameof(adsiConvert));
			ExceptionHelper.ThrowIfNull(timeZone, nameof(timeZone));

			this.adsiConvert = adsiConvert;
			this.timeZone = timeZone;
		}

		public DateTime CalculateNextRunTime(RecurrencePatternDto updateSchedule, DateTime? lastRunTime)
		{
			// DateTime.MinValue stands for "never run". A given last run time is shifted to local
			// time before the calculation, and the result is shifted back to UTC, so callers deal
			// only in UTC.
			var lastRun = DateTime.MinValue;
			if (lastRunTime.HasValue)
			{
				lastRun = lastRunTime.Value.ToLocalTime();
			}

			// Convert from DTO to ADM
			var apiRecurrencePattern = adsiConvert.ToAdmRecurrencePattern(updateSchedule, timeZone.Get());

			return apiRecurrencePattern.CalcNextRunTime(lastRun).ToUniversalTime();
		}
	}
}
