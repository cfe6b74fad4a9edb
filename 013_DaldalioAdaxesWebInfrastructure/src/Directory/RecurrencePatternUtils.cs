/*
 * Computes when a recurring schedule next runs. The schedule is converted to a recurrence pattern
 * object through the injected converter and evaluated against the last run time in local time, and
 * the result is returned in UTC.
 */
using System;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Utils;

namespace Daldalio.Adaxes.Web.Infrastructure.Directory {
    [ServiceRegistration(typeof(IRecurrencePatternUtils))]
    public class RecurrencePatternUtils : IRecurrencePatternUtils {
        private readonly IAdsiConvert adsiConvert;

        public RecurrencePatternUtils(IAdsiConvert adsiConvert) {
            ExceptionHelper.ThrowIfNull(adsiConvert, "adsiConvert"); 
            this.adsiConvert = adsiConvert; 
        }

        public DateTime CalculateNextRunTime(RecurrencePatternDto updateSchedule, DateTime? lastRunTime) {

            // When there is no last run, DateTime.MinValue is passed on as the starting point.
            DateTime lastRunTimeUtc = DateTime.MinValue;
            if (lastRunTime != null) {
                lastRunTimeUtc = lastRunTime.Value.ToLocalTime();
            }
            return adsiConvert.ToAdmRecurrencePattern(updateSchedule).CalcNextRunTime(lastRunTimeUtc).ToUniversalTime();
        }
    }
}
