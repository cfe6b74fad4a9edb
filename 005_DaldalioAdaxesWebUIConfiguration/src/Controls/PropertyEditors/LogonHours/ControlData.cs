/*
 * Holds the settings for the logon hours editor: week start, day names, an hour bitmap in UTC, the
 * local-to-GMT shift and the clock format. GetCopy duplicates it.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.LogonHours
{
    using System;
    using System.Linq;

    internal class ControlData
    {
        internal DayOfWeek WeekStart { get; set; }
        internal string[] DayOfWeekNames { get; set; }
        internal string[] DayOfWeekShortNames { get; set; }
        internal byte[] UtcHoursBytes { get; set; }
        internal int LocalToGMTHoursShift { get; set; }
        internal bool Is24H { get; set; }

        /// <summary>
        /// Each array is copied with ToArray, so editing the copy leaves the source untouched. A
        /// null array or a null data argument throws.
        /// </summary>
        internal static ControlData GetCopy(ControlData data)
        {
            var copy = new ControlData
            {
                WeekStart = data.WeekStart,
                DayOfWeekNames = data.DayOfWeekNames.ToArray(),
                DayOfWeekShortNames = data.DayOfWeekShortNames.ToArray(),
                UtcHoursBytes = data.UtcHoursBytes.ToArray(),
                LocalToGMTHoursShift = data.LocalToGMTHoursShift,
                Is24H = data.Is24H
            };
            return copy;
        }
    }
}
