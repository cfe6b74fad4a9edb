/*
 * Resolves a client-reported time zone to a TimeZoneInfo by trying candidates in turn. It tries
 * the server's local zone, then a system zone with the client's Id, then a table entry keyed by
 * offset and daylight-saving shape. Failing those, it builds a custom zone from the client's raw
 * data. Each candidate is accepted only if DoesClientInfoFitTimeZone agrees. That check rebuilds
 * the zone's daylight-saving pattern through CalculateClientDaylightInfo and GetTransitionTime and
 * compares it with what the client sent.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Utils.Localization
{
	public class TimeZoneInfoProvider : ITimeZoneInfoProvider
	{
		/// <summary>
		/// Used as the id, display, standard and daylight name of every custom zone built at the
		/// end of GetTimeZoneInfo.
		/// </summary>
		private const string CustomZoneName = "Client Custom Zone";

		/// <summary>
		/// Maps a base offset in minutes (compared with BaseUtcOffset, so 60 means UTC+1), whether
		/// daylight saving is present, and whether the saving period wraps the year end, to a
		/// system time zone id. A hit is still verified before use.
		/// </summary>
		private static readonly Dictionary<ZoneInfoKey, string> knownZones = new Dictionary<ZoneInfoKey, string>
		{
			{new ZoneInfoKey(-720, false, false), "Dateline Standard Time"},
			{new ZoneInfoKey(-660, false, false), "UTC-11"},
			{new ZoneInfoKey(-600, true, false), "Aleutian Standard Time"},
			{new ZoneInfoKey(-600, false, false), "Hawaiian Standard Time"},
			{new ZoneInfoKey(-570, false, false), "Marquesas Standard Time"},
			{new ZoneInfoKey(-540, true, false), "Alaskan Standard Time"},
			{new ZoneInfoKey(-540, false, false), "UTC-09"},
			{new ZoneInfoKey(-480, false, false), "UTC-08"},
			{new ZoneInfoKey(-480, true, false), "Pacific Standard Time"},
			{new ZoneInfoKey(-420, false, false), "US Mountain Standard Time"},
			{new ZoneInfoKey(-420, true, false), "Mountain Standard Time"},
			{new ZoneInfoKey(-360, true, false), "Central Standard Time"},
			{new ZoneInfoKey(-360, false, false), "Central America Standard Time"},
			{new ZoneInfoKey(-360, true, true), "Easter Island Standard Time"},
			{new ZoneInfoKey(-300, false, false), "SA Pacific Standard Time"},
			{new ZoneInfoKey(-300, true, false), "Eastern Standard Time"},
			{new ZoneInfoKey(-240, false, false), "SA Western Standard Time"},
			{new ZoneInfoKey(-240, true, false), "Atlantic Standard Time"},
			{new ZoneInfoKey(-240, true, true), "Central Brazilian Standard Time"},
			{new ZoneInfoKey(-210, true, false), "Newfoundland Standard Time"},
			{new ZoneInfoKey(-180, false, false), "SA Eastern Standard Time"},
			{new ZoneInfoKey(-180, true, false), "Greenland Standard Time"},
			{new ZoneInfoKey(-180, true, true), "E. South America Standard Time"},
			{new ZoneInfoKey(-120, false, false), "UTC-02"},
			{new ZoneInfoKey(-120, true, false), "Mid-Atlantic Standard Time"},
			{new ZoneInfoKey(-60, false, false), "Cape Verde Standard Time"},
			{new ZoneInfoKey(-60, true, false), "Azores Standard Time"},
			{new ZoneInfoKey(0, false, false), "UTC"},
			{new ZoneInfoKey(0, true, false), "GMT Standard Time"},
			{new ZoneInfoKey(60, false, false), "W. Central Africa Standard Time"},
			{new ZoneInfoKey(60, true, false), "W. Europe Standard Time"},
			{new ZoneInfoKey(60, true, true), "Namibia Standard Time"},
			{new ZoneInfoKey(120, false, false), "South Africa Standard Time"},
			{new ZoneInfoKey(120, true, false), "E. Europe Standard Time"},
			{new ZoneInfoKey(180, false, false), "Arab Standard Time"},
			{new ZoneInfoKey(180, true, false), "Turkey Standard Time"},
			{new ZoneInfoKey(210, true, false), "Iran Standard Time"},
			{new ZoneInfoKey(240, false, false), "Arabian Standard Time"},
			{new ZoneInfoKey(240, true, false), "Russia Time Zone 3"},
			{new ZoneInfoKey(270, false, false), "Afghanistan Standard Time"},
			{new ZoneInfoKey(300, false, false), "West Asia Standard Time"},
			{new ZoneInfoKey(300, true, false), "Ekaterinburg Standard Time"},
			{new ZoneInfoKey(330, false, false), "India Standard Time"},
			{new ZoneInfoKey(345, false, false), "Nepal Standard Time"},
			{new ZoneInfoKey(360, false, false), "Central Asia Standard Time"},
			{new ZoneInfoKey(360, true, false), "Bangladesh Standard Time"},
			{new ZoneInfoKey(390, false, false), "Myanmar Standard Time"},
			{new ZoneInfoKey(420, false, false), "SE Asia Standard Time"},
			{new ZoneInfoKey(420, true, false), "North Asia Standard Time"},
			{new ZoneInfoKey(480, false, false), "Singapore Standard Time"},
			{new ZoneInfoKey(480, true, false), "North Asia East Standard Time"},
			{new ZoneInfoKey(510, true, false), "North Korea Standard Time"},
			{new ZoneInfoKey(525, false, false), "Aus Central W. Standard Time"},
			{new ZoneInfoKey(540, false, false), "Tokyo Standard Time"},
			{new ZoneInfoKey(540, true, false), "Yakutsk Standard Time"},
			{new ZoneInfoKey(570, false, false), "AUS Central Standard Time"},
			{new ZoneInfoKey(570, true, true), "Cen. Australia Standard Time"},
			{new ZoneInfoKey(600, false, false), "West Pacific Standard Time"},
			{new ZoneInfoKey(600, true, false), "Vladivostok Standard Time"},
			{new ZoneInfoKey(600, true, true), "AUS Eastern Standard Time"},
			{new ZoneInfoKey(630, true, true), "Lord Howe Standard Time"},
			{new ZoneInfoKey(660, false, false), "Central Pacific Standard Time"},
			{new ZoneInfoKey(660, true, false), "Russia Time Zone 10"},
			{new ZoneInfoKey(720, false, false), "UTC+12"},
			{new ZoneInfoKey(720, true, false), "Russia Time Zone 11"},
			{new ZoneInfoKey(720, true, true), "New Zealand Standard Time"},
			{new ZoneInfoKey(765, true, true), "Chatham Islands Standard Time"},
			{new ZoneInfoKey(780, false, false), "UTC+13"},
			{new ZoneInfoKey(780, true, true), "Samoa Standard Time"},
			{new ZoneInfoKey(840, false, false), "Line Islands Standard Time"},
		};

		public TimeZoneInfo GetTimeZoneInfo(ClientTimeZoneInfo clientInfo)
		{
			if (clientInfo == null)
			{
				return TimeZoneInfo.Local;
			}

			if (DoesClientInfoFitTimeZone(clientInfo, TimeZoneInfo.Local))
			{
				return TimeZoneInfo.Local;
			}

			if (!string.IsNullOrEmpty(clientInfo.Id))
			{
				// An id that is not installed on this machine falls through to the table lookup
				// and custom zone below.
				try
				{
					return TimeZoneInfo.FindSystemTimeZoneById(clientInfo.Id);
				}
				catch (TimeZoneNotFoundException)
				{
				}
			}

			bool supportsDaylightSavingTime = (clientInfo.DaylightInfo != null);
			bool isSouthHemisphere = false;
			if (supportsDaylightSavingTime)
			{
				// Start comparing greater than End is taken to mean the saving period runs across
				// the year end, as in the southern hemisphere.
				isSouthHemisphere = clientInfo.DaylightInfo.Start.CompareTo(clientInfo.DaylightInfo.End) > 0;
			}

			// Example: BaseOffset 60 with a daylight period whose Start compares below its End
			// gives key (60, true, false), which maps to "W. Europe Standard Time".
			var key = new ZoneInfoKey(clientInfo.BaseOffset, (clientInfo.DaylightInfo != null), isSouthHemisphere);
			string id;
			if (knownZones.TryGetValue(key, out id))
			{
				// Any failure here, including an id not installed on this machine, is ignored so
				// the method falls back to a custom zone.
				try
				{
					TimeZoneInfo timeZone = TimeZoneInfo.FindSystemTimeZoneById(id);
					// When the client sent an Id, the fit check compares ids only, so a table
					// entry with a different id is rejected and the custom zone is built instead.
					if (DoesClientInfoFitTimeZone(clientInfo, timeZone))
					{
						return timeZone;
					}
				}
				catch (TimeZoneNotFoundException)
				{
				}
				catch (Exception)
				{
				}
			}

			// No daylight saving: a fixed-offset custom zone, e.g. BaseOffset 330 gives UTC+05:30.
			if (clientInfo.DaylightInfo == null)
			{
				return TimeZoneInfo.CreateCustomTimeZone(CustomZoneName, TimeSpan.FromMinutes(clientInfo.BaseOffset), CustomZoneName, CustomZoneName);
			}

			// The custom rule spans all dates and repeats each year on the client's Start and End
			// month and day, shifting by Delta minutes. Transitions fall at the time of day of
			// DateTime.MinValue, which is midnight.
			DateTime minValue = DateTime.MinValue;
			var dateEnd = DateTime.MaxValue.Date;
			var timeDelta = TimeSpan.FromMinutes(clientInfo.DaylightInfo.Delta);

			var start = TimeZoneInfo.TransitionTime.CreateFixedDateRule(DateTime.MinValue, clientInfo.DaylightInfo.Start.Month, clientInfo.DaylightInfo.Start.Day);
			var end = TimeZoneInfo.TransitionTime.CreateFixedDateRule(DateTime.MinValue, clientInfo.DaylightInfo.End.Month, clientInfo.DaylightInfo.End.Day);
			TimeZoneInfo.AdjustmentRule adjustmentRule = TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(minValue, dateEnd, timeDelta, start, end);
			return TimeZoneInfo.CreateCustomTimeZone(CustomZoneName, TimeSpan.FromMinutes(clientInfo.BaseOffset), CustomZoneName, CustomZoneName, CustomZoneName, new[] { adjustmentRule });
		}

		/// <summary>
		/// When the client supplies an Id, only a case-insensitive id match counts. Otherwise the
		/// base offsets must be equal. The saving pattern the zone shows in the client's
		/// DaylightInfoYear must also equal the client's DaylightInfo, both being null when neither
		/// observes saving.
		/// </summary>
		private bool DoesClientInfoFitTimeZone(ClientTimeZoneInfo clientInfo, TimeZoneInfo timeZone)
		{
			if (!string.IsNullOrEmpty(clientInfo.Id))
			{
				return StringComparer.OrdinalIgnoreCase.Equals(clientInfo.Id, timeZone.Id);
			}

			TimeSpan clientBaseOffset = TimeSpan.FromMinutes(clientInfo.BaseOffset);
			if (timeZone.BaseUtcOffset != clientBaseOffset)
			{
				return false;
			}

			if (!timeZone.SupportsDaylightSavingTime)
			{
				return clientInfo.DaylightInfo == null;
			}

			ClientTimeZoneDaylightInfo daylightInfo = CalculateClientDaylightInfo(timeZone, clientInfo.DaylightInfoYear);
			if (clientInfo.DaylightInfo == null)
			{
				return daylightInfo == null;
			}

			return clientInfo.DaylightInfo.Equals(daylightInfo);
		}

		/// <summary>
		/// Samples the offset on 1 January and 1 July of year; equal offsets mean no saving that
		/// year. If July is ahead, saving starts in the first half and ends in the second.
		/// Otherwise the halves swap. Delta is the gap in minutes, e.g. +60 in January and +120 in
		/// July give 60.
		/// </summary>
		private static ClientTimeZoneDaylightInfo CalculateClientDaylightInfo(TimeZoneInfo timeZone, int year)
		{
			TimeSpan firstOffset = timeZone.GetUtcOffset(new DateTime(year, 1, 1));
			TimeSpan secondOffset = timeZone.GetUtcOffset(new DateTime(year, 7, 1));

			if (firstOffset == secondOffset)
			{
				return null;
			}

			if (secondOffset > firstOffset)
			{
				int delta = (int)secondOffset.Subtract(firstOffset).TotalMinutes;
				ClientTimeZoneDaylightTransitionTime start = GetTransitionTime(year, 1, 6, firstOffset, timeZone);
				ClientTimeZoneDaylightTransitionTime end = GetTransitionTime(year, 7, 12, secondOffset, timeZone);
				return new ClientTimeZoneDaylightInfo(delta, start, end);
			}

			// July behind January: the saving start is searched from July onward and the end in
			// the first half.
			int negativeDelta = (int)firstOffset.Subtract(secondOffset).TotalMinutes;
			ClientTimeZoneDaylightTransitionTime startNegative = GetTransitionTime(year, 7, 12, secondOffset, timeZone);
			ClientTimeZoneDaylightTransitionTime endNegative = GetTransitionTime(year, 1, 6, firstOffset, timeZone);
			return new ClientTimeZoneDaylightInfo(negativeDelta, startNegative, endNegative);
		}

		/// <summary>
		/// Finds the last day still at startOffset. It checks the 1st of each month after
		/// monthStart up to monthEnd. At the first month whose 1st differs, it scans the previous
		/// month from day 2 and returns the day before the first differing day. Example: 1 March
		/// matches, 1 April differs and 27 March is the first differing March day, so the result is
		/// (3, 26). If no month differs, the last day of monthEnd is returned.
		/// </summary>
		private static ClientTimeZoneDaylightTransitionTime GetTransitionTime(int year, int monthStart, int monthEnd, TimeSpan startOffset, TimeZoneInfo timeZone)
		{
			for (int month = monthStart + 1; month <= monthEnd; month++)
			{
				DateTime now = new DateTime(year, month, 1);
				TimeSpan utcOffset = timeZone.GetUtcOffset(now);

				if (startOffset != utcOffset)
				{
					int maxDays = DateTime.DaysInMonth(year, month - 1);
					for (int i = 2; i <= maxDays; i++)
					{
						now = new DateTime(year, month - 1, i);
						utcOffset = timeZone.GetUtcOffset(now);
						if (startOffset != utcOffset)
						{
							return new ClientTimeZoneDaylightTransitionTime(month - 1, i - 1);
						}
					}

					// Every later day of the previous month still matched, so the change fell on
					// the 1st of month and the previous month's last day is the last unchanged
					// one.
					return new ClientTimeZoneDaylightTransitionTime(month - 1, maxDays);
				}
			}

			int days = DateTime.DaysInMonth(year, monthEnd);
			return new ClientTimeZoneDaylightTransitionTime(monthEnd, days);
		}

		/// <summary>
		/// Dictionary key for knownZones; Equals and GetHashCode use all three fields, so lookups
		/// match by value.
		/// </summary>
		private struct ZoneInfoKey
		{
			private readonly int offset;
			private readonly bool supportsDaylightSavingTime;
			private readonly bool isSouthHemisphere;

			public ZoneInfoKey(int offset, bool supportsDaylightSavingTime, bool isSouthHemisphere)
			{
				this.offset = offset;
				this.supportsDaylightSavingTime = supportsDaylightSavingTime;
				this.isSouthHemisphere = isSouthHemisphere;
			}

			public int Offset
			{
				get { return offset; }
			}

			public bool SupportsDaylightSavingTime
			{
				get { return supportsDaylightSavingTime; }
			}

			public bool IsSouthHemisphere
			{
				get { return isSouthHemisphere; }
			}

			public override bool Equals(object obj)
			{
				if (obj == null)
				{
					return false;
				}

				return obj is ZoneInfoKey && Equals((ZoneInfoKey)obj);
			}

			private bool Equals(ZoneInfoKey other)
			{
				return offset == other.offset
					&& supportsDaylightSavingTime == other.supportsDaylightSavingTime
					&& isSouthHemisphere == other.isSouthHemisphere;
			}

			public override int GetHashCode()
			{
				return ((offset * 397 ^ supportsDaylightSavingTime.GetHashCode()) * 397) ^ isSouthHemisphere.GetHashCode();
			}
		}
	}
}
