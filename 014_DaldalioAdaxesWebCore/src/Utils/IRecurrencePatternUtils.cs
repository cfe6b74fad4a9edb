using System;

using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Utils
{
    /// <summary>
    /// Represents an entity that provides methods for calculating next run time for a <see cref="RecurrencePatternDto"/>.
    /// </summary>
    public interface IRecurrencePatternUtils
    {
        /// <summary>
        /// Calculates next run time for a <paramref name="updateSchedule"/>.
        /// </summary>
        /// <param name="updateSchedule">A spescify <see cref="RecurrencePatternDto"/>.</param>
        /// <param name="lastRunTime">
        /// A last run time of the report( returned from this method earlier).
        /// If <see langword="null"/> - the current time will be used.
        /// </param>
        /// <remarks>
        /// Note the difference between this implementation and standard one
        /// is the use of a given <paramref name="lastRunTime"/> instead of
        /// "now" time.
        /// </remarks>
        DateTime CalculateNextRunTime(RecurrencePatternDto updateSchedule, DateTime? lastRunTime);
    }
}
