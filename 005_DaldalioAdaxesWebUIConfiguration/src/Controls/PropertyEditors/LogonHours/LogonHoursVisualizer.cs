/*
 * Turns a week of logon hours into text by rotating the UTC bytes into local order, splitting the
 * set bits into runs, and merging runs that repeat the same hours on consecutive days. GetGroups
 * drives this: UpdateChunks builds ChunkData runs, GetGroup and IsNextInGroup gather them, and
 * RemoveItems takes each group out so the next search sees only what remains. AsStringSmart uses
 * full names for a single group and abbreviated names joined by commas otherwise.
 * AsStringWithShortcuts always uses full names. Both return fixed resource texts for weeks that
 * are all permitted or all denied.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.LogonHours
{
	internal static class LogonHoursVisualizer
	{
		#region Nested Types

		/// <summary>
		/// A run of consecutive permitted hours in the local week. Indexes are bit positions
		/// 0..167, weekday indexes count from the local week start, and hours are 0..23; a run
		/// crossing midnight has different start and stop days.
		/// </summary>
		private sealed class ChunkData
		{
			#region Internal Properties

			internal int StartIndex
			{
				get;
				set;
			}

			internal int StopIndex
			{
				get;
				set;
			}

			internal int StartWeekDayIndex
			{
				get;
				set;
			}

			internal int StopWeekDayIndex
			{
				get;
				set;
			}

			internal int StartHour
			{
				get;
				set;
			}

			internal int StopHour
			{
				get;
				set;
			}

			#endregion Internal Properties
		}

		#endregion Nested Types

		#region Internal Methods

		/// <summary>
		/// Checking the UTC bytes is enough here because rotation neither adds nor removes set
		/// bits.
		/// </summary>
		internal static string AsStringSmart(ControlData data)
		{
			if (IsAllOn(data.UtcHoursBytes))
			{
				return Strings.LogonAnytime;
			}
			if (IsAllOff(data.UtcHoursBytes))
			{
				return Strings.LogonNever;
			}

			List<List<ChunkData>> groups = GetGroups(data);
			if (groups.Count == 1)
			{
				return GetGroupAsString(data, groups[0]);
			}

			List<string> output = new List<string>(groups.Count);
			foreach (List<ChunkData> group in groups)
			{
				output.Add(GetGroupAsShortString(data, group));
			}

			return string.Join(", ", output.ToArray());
		}

		internal static string AsStringWithShortcuts(ControlData data)
		{
			if (IsAllOn(data.UtcHoursBytes))
			{
				return Strings.LogonAnytime;
			}
			if (IsAllOff(data.UtcHoursBytes))
			{
				return Strings.LogonNever;
			}
			string text = AsStringWithoutShortcuts(data);
			return text;
		}

		/// <summary>
		/// Requires at least one permitted hour, because GetGroups calls First on the run list,
		/// which throws when no bit is set.
		/// </summary>
		internal static string AsStringWithoutShortcuts(ControlData data)
		{
			List<List<ChunkData>> groups = GetGroups(data);

			List<string> output = new List<string>(groups.Count);
			foreach (List<ChunkData> group in groups)
			{
				output.Add(GetGroupAsString(data, group));
			}

			return string.Join(", ", output.ToArray());
		}

		#endregion Internal Methods

		#region Private Methods

		/// <summary>
		/// A lone run within one day prints as day, start hour and end hour, e.g. "Mon 9:00-17:00";
		/// a run spanning days prints its start and end as day-and-hour pairs. For several runs,
		/// the shared hours are printed once after the first and last day, e.g. "Mon-Fri
		/// 9:00-17:00", with the hour text following the culture.
		/// </summary>
		private static string GetGroupAsShortString(ControlData data, List<ChunkData> group)
		{
			if (group.Count == 1)
			{
				ChunkData chunk = group.First();

				string startText = Helper.GetShortWeekDayName(data, chunk.StartWeekDayIndex);

				string startHourText = Helper.GetHourText(chunk.StartHour);
				string endHourText = Helper.GetHourText(chunk.StopHour + 1);

				if (chunk.StartWeekDayIndex == chunk.StopWeekDayIndex)
				{
					string singleLine = string.Format(CultureInfo.InvariantCulture, "{0} {1}-{2}", startText, startHourText, endHourText);
					return singleLine;
				}

				// The end day comes from the hour after the run, wrapped at the week's bit count.
				// A run whose last hour is day 1, 23:00 to 0:00 (stop index 47), reads index 48
				// and is shown ending on day 2 at midnight.
				string stopText = Helper.GetShortWeekDayName(data, GetWeekDay((chunk.StopIndex + 1) % (data.UtcHoursBytes.Length * 8)));
				endHourText = Helper.GetHourText(chunk.StopHour + 1);
				string multipleLine = string.Format(CultureInfo.InvariantCulture, "{0} - {1}", startText + " " + startHourText, stopText + " " + endHourText);
				return multipleLine;
			}

			List<ChunkData> sortedGroup = group.OrderBy(c => c.StartWeekDayIndex).ToList();
			ChunkData first = sortedGroup.First();
			ChunkData last = sortedGroup.Last();
			{
				string startText = Helper.GetShortWeekDayName(data, first.StartWeekDayIndex);
				string stopText = Helper.GetShortWeekDayName(data, last.StopWeekDayIndex);

				string startHourText = Helper.GetHourText(first.StartHour);
				string endHourText = Helper.GetHourText(last.StopHour + 1);

				string multipleLine = string.Format(CultureInfo.InvariantCulture, "{0}-{1} {2}-{3}", startText, stopText, startHourText, endHourText);
				return multipleLine;
			}
		}

		/// <summary>
		/// Same layout as GetGroupAsShortString, but with full day names and resource templates
		/// instead of fixed separators.
		/// </summary>
		private static string GetGroupAsString(ControlData data, List<ChunkData> group)
		{
			if (group.Count == 1)
			{
				ChunkData chunk = group.First();

				string startText = Helper.GetWeekDayName(data, chunk.StartWeekDayIndex);

				string startHourText = Helper.GetHourText(chunk.StartHour);
				string endHourText = Helper.GetHourText(chunk.StopHour + 1);

				if (chunk.StartWeekDayIndex == chunk.StopWeekDayIndex)
				{
					string singleLine = string.Format(CultureInfo.InvariantCulture, Strings.LogonHoursDayTemplate, startText, startHourText, endHourText);
					return singleLine;
				}

				string stopText = Helper.GetWeekDayName(data, GetWeekDay((chunk.StopIndex + 1) % (data.UtcHoursBytes.Length * 8)));
				endHourText = Helper.GetHourText(chunk.StopHour + 1);
				string multipleLine = string.Format(CultureInfo.InvariantCulture, Strings.LogonHoursColumnTemplate, startText + " " + startHourText, stopText + " " + endHourText);
				return multipleLine;
			}

			List<ChunkData> sortedGroup = group.OrderBy(c => c.StartWeekDayIndex).ToList();
			ChunkData first = sortedGroup.First();
			ChunkData last = sortedGroup.Last();
			{
				string startText = Helper.GetWeekDayName(data, first.StartWeekDayIndex);
				string stopText = Helper.GetWeekDayName(data, last.StopWeekDayIndex);

				string startHourText = Helper.GetHourText(first.StartHour);
				string endHourText = Helper.GetHourText(last.StopHour + 1);

				string multipleLine = string.Format(CultureInfo.InvariantCulture, Strings.LogonHoursDaysPeriodTemplate, startText, stopText, startHourText, endHourText);
				return multipleLine;
			}
		}

		/// <summary>
		/// 84 is the most runs 168 bits can hold, with permitted and denied hours alternating.
		/// Sorting by day and then hour puts the runs in index order, so each pass takes the
		/// earliest run left, builds its group and removes that group before searching again.
		/// </summary>
		private static List<List<ChunkData>> GetGroups(ControlData data)
		{
			byte[] bytes = Helper.GetLocalHoursBytes(data);
			BitArray hoursArray = new BitArray(bytes);

			List<ChunkData> chunks = new List<ChunkData>(84);
			// Bits are scanned in order, so each set bit either extends the run ending just before
			// it or starts a new one; a run reaching bit 167 is not joined with one starting at
			// bit 0.
			for (int i = 0; i < hoursArray.Count; i++)
			{
				if (hoursArray[i])
				{
					UpdateChunks(chunks, i);
				}
			}
			chunks = chunks.OrderBy(c => c.StartWeekDayIndex).ThenBy(c => c.StartHour).ToList();

			ChunkData chunk = chunks.First();

			List<List<ChunkData>> groups = new List<List<ChunkData>>(chunks.Capacity);
			while (chunk != null)
			{
				List<ChunkData> group = GetGroup(chunks, chunk);
				groups.Add(group);

				RemoveItems(chunks, group);

				chunk = chunks.FirstOrDefault(c => c.StartIndex > chunk.StartIndex);
			}

			return groups;
		}

		/// <summary>
		/// Only single-day runs can gather others; a run crossing midnight forms a group by itself.
		/// Each match becomes the reference for the next search, so Mon, Tue and Wed each
		/// 9:00-17:00 chain into one group of three.
		/// </summary>
		private static List<ChunkData> GetGroup(List<ChunkData> chunks, ChunkData chunk)
		{
			List<ChunkData> group = new List<ChunkData> { chunk };
			if (chunk.StartWeekDayIndex != chunk.StopWeekDayIndex)
			{
				return group;
			}

			chunk = chunks.FirstOrDefault(c => IsNextInGroup(chunk, c));
			while (chunk != null)
			{
				group.Add(chunk);
				chunk = chunks.FirstOrDefault(c => IsNextInGroup(chunk, c));
			}

			return group;
		}

		private static void RemoveItems(List<ChunkData> chunks, List<ChunkData> group)
		{
			foreach (ChunkData chunk in group)
			{
				chunks.Remove(chunk);
			}
		}

		/// <summary>
		/// A run follows the current one when it ends on the next local day and has the same start
		/// and stop hours.
		/// </summary>
		private static bool IsNextInGroup(ChunkData current, ChunkData next)
		{
			if (next.StopWeekDayIndex != current.StopWeekDayIndex + 1)
			{
				return false;
			}
			if (next.StartHour != current.StartHour)
			{
				return false;
			}
			if (next.StopHour != current.StopHour)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Looks for the run whose last bit is index - 1. The start fields are set only when a run
		/// is created, while the stop fields move forward with each added bit.
		/// </summary>
		private static void UpdateChunks(List<ChunkData> chunks, int index)
		{
			ChunkData chunk = chunks.FirstOrDefault(c => c.StopIndex == index - 1);
			if (chunk == null)
			{
				chunk = new ChunkData
				{
					StartIndex = index,
					StartWeekDayIndex = GetWeekDay(index),
					StartHour = GetHour(index),
				};
				chunks.Add(chunk);
			}
			chunk.StopIndex = index;
			chunk.StopWeekDayIndex = GetWeekDay(index);
			chunk.StopHour = GetHour(index);
		}

		/// <summary>
		/// Maps a bit index to its local day; e.g. index 50 is day 2 (and GetHour gives hour 2).
		/// </summary>
		private static int GetWeekDay(int index)
		{
			int weakDay = index / Helper.TotalHoursInDay;
			return weakDay;
		}

		private static int GetHour(int index)
		{
			int hour = index % Helper.TotalHoursInDay;
			return hour;
		}

		private static bool IsAllOn(byte[] bytes)
		{
			bool on = bytes.All(b => 0xff == b);
			return on;
		}

		private static bool IsAllOff(byte[] bytes)
		{
			bool off = bytes.All(b => 0x00 == b);
			return off;
		}

		#endregion Private Methods
	}
}
