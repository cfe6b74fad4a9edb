/*
 * Maps the time zone details a client sends to a TimeZoneInfo. GetTimeZoneInfo tries several
 * candidates in order: the server's local zone, then a system zone looked up by the client's Id,
 * then a system zone picked from knownZones by base offset, daylight flag and hemisphere. A zone
 * from the table is returned only if DoesClientInfoFitTimeZone confirms it. When nothing fits, a
 * custom zone is built from the client's offset and daylight dates. To compare a candidate zone
 * with what the client sent, DoesClientInfoFitTimeZone derives that zone's daylight info through
 * CalculateClientDaylightInfo and GetTransitionTime. The static table is only read after type
 * initialization.
 */
using System.Collections.Generic;

using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Localization;

[ServiceRegistration(typeof(ITimeZoneInfoProvider))]
public class TimeZoneInfoProvider : ITimeZoneInfoProvider
{
    /// <summary>
    /// Lookup key for knownZones. Two separately built keys find the same entry because Equals
    /// compares all three fields and GetHashCode mixes the same three.
    /// </summary>
    private struct ZoneInfoKey
    {
        public ZoneInfoKey(int offset, bool supportsDaylightSavingTime, bool isSouthHemisphere)
        {
            _offset = offset;
            _supportsDaylightSavingTime = supportsDaylightSavingTime;
            _isSouthHemisphere = isSouthHemisphere;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            return obj is ZoneInfoKey && Equals((ZoneInfoKey)obj);
        }

        public override int GetHashCode()
        {
            // Equal keys always produce equal hashes, as Dictionary requires. Multiplying by 397
            // before each XOR keeps keys that differ only in a flag from sharing a hash.
            return ((_offset * 397) ^ _supportsDaylightSavingTime.GetHashCode()) * 397 ^ _isSouthHemisphere.GetHashCode();
        }

        public int Offset
        {
            get { return _offset; }
        }

        public bool SupportsDaylightSavingTime
        {
            get { return _supportsDaylightSavingTime; }
        }

        public bool IsSouthHemisphere
        {
            get { return _isSouthHemisphere; }
        }

        private bool Equals(ZoneInfoKey other)
        {
            return _offset == other._offset && _supportsDaylightSavingTime == other._supportsDaylightSavingTime && _isSouthHemisphere == other._isSouthHemisphere;
        }

        private readonly int _offset;
        private readonly bool _supportsDaylightSavingTime;
        private readonly bool _isSouthHemisphere;
    }

    public System.TimeZoneInfo GetTimeZoneInfo(ClientTimeZoneInfo clientInfo)
    {
        // With no client data, the server's local zone is used.
        if (clientInfo == null)
        {
            return System.TimeZoneInfo.Local;
        }

        // Local is checked first, so a client that matches the server's zone gets Local itself
        // rather than a table entry or a custom zone.
        if (DoesClientInfoFitTimeZone(clientInfo, System.TimeZoneInfo.Local))
        {
            return System.TimeZoneInfo.Local;
        }

        if (!string.IsNullOrEmpty(clientInfo.Id))
        {
            // An id the system does not know falls through to the table lookup and custom zone
            // below.
            try
            {
                return System.TimeZoneInfo.FindSystemTimeZoneById(clientInfo.Id);
            }
            catch (System.TimeZoneNotFoundException)
            {
            }
        }

        bool hasDaylightSaving = clientInfo.DaylightInfo != null;
        bool southHemisphere = false;
        if (hasDaylightSaving)
        {
            // A daylight start that compares after its end is treated as southern hemisphere. This
            // flag is what tells table keys such as (600, true, false) and (600, true, true)
            // apart.
            southHemisphere = clientInfo.DaylightInfo.Start.CompareTo(clientInfo.DaylightInfo.End) > 0;
        }

        ZoneInfoKey key = new ZoneInfoKey(clientInfo.BaseOffset, clientInfo.DaylightInfo != null, southHemisphere);
        string foundId;
        if (knownZones.TryGetValue(key, out foundId))
        {
            try
            {
                System.TimeZoneInfo zoneInfo = System.TimeZoneInfo.FindSystemTimeZoneById(foundId);
                // The table narrows only by offset and flags, so the candidate must still match
                // the client's daylight dates, or its Id if one was sent. When the client sent an
                // Id the system did not know, the Ids differ here, so the code goes on to build a
                // custom zone.
                if (DoesClientInfoFitTimeZone(clientInfo, zoneInfo))
                {
                    return zoneInfo;
                }
            }
            catch (System.TimeZoneNotFoundException)
            {
            }
            catch (System.Exception)
            {
            }
        }

        if (clientInfo.DaylightInfo == null)
        {
            // Without daylight data, the custom zone is just the base offset; for example,
            // BaseOffset -210 gives a fixed offset of -3:30.
            return System.TimeZoneInfo.CreateCustomTimeZone(CustomZoneName, System.TimeSpan.FromMinutes(clientInfo.BaseOffset), CustomZoneName, CustomZoneName);
        }

        // A single rule covers every date. Its end is MaxValue.Date because CreateAdjustmentRule
        // rejects bounds that carry a time of day. Both transitions are fixed-date rules at
        // midnight, since DateTime.MinValue supplies a zero time of day, on the client's start and
        // end month and day, and each shifts the clock by Delta minutes.
        System.TimeZoneInfo.AdjustmentRule daylightRule = System.TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(System.DateTime.MinValue, System.DateTime.MaxValue.Date,
          System.TimeSpan.FromMinutes(clientInfo.DaylightInfo.Delta),
          System.TimeZoneInfo.TransitionTime.CreateFixedDateRule(System.DateTime.MinValue, clientInfo.DaylightInfo.Start.Month, clientInfo.DaylightInfo.Start.Day),
          System.TimeZoneInfo.TransitionTime.CreateFixedDateRule(System.DateTime.MinValue, clientInfo.DaylightInfo.End.Month, clientInfo.DaylightInfo.End.Day));

        return System.TimeZoneInfo.CreateCustomTimeZone(CustomZoneName, System.TimeSpan.FromMinutes(clientInfo.BaseOffset), CustomZoneName, CustomZoneName,
          CustomZoneName, new System.TimeZoneInfo.AdjustmentRule[] { daylightRule });
    }

    /// <summary>
    /// Decides whether a zone matches the client's data. If the client sent an Id, the Ids alone
    /// decide, compared without regard to case. Otherwise the base offset must match and the
    /// daylight info must match; two absent daylight infos count as a match.
    /// </summary>
    private static bool DoesClientInfoFitTimeZone(ClientTimeZoneInfo clientInfo, System.TimeZoneInfo timeZone)
    {
        // if the client can send us an Id of its timezone, we can rely on it, nothing to compare
        if (!string.IsNullOrEmpty(clientInfo.Id))
        {
            return System.StringComparer.OrdinalIgnoreCase.Equals(clientInfo.Id, timeZone.Id);
        }

        // otherwise lets compare timezones by their base offsets
        System.TimeSpan baseOffset = System.TimeSpan.FromMinutes(clientInfo.BaseOffset);
        // BaseOffset is in minutes, so a client value of 330 matches only a zone whose
        // BaseUtcOffset is 5:30.
        if (timeZone.BaseUtcOffset != baseOffset)
        {
            return false;
        }

        // and by their daylight info
        if (!timeZone.SupportsDaylightSavingTime)
        {
            return clientInfo.DaylightInfo == null;
        }

        // The zone's daylight dates are computed for the year the client's daylight info was taken
        // from, because transition days move from year to year.
        ClientTimeZoneDaylightInfo timeZoneDaylightInfo = CalculateClientDaylightInfo(timeZone, clientInfo.DaylightInfoYear);
        if (clientInfo.DaylightInfo == null)
        {
            return timeZoneDaylightInfo == null;
        }

        // The comparison of delta and transition dates relies on
        // ClientTimeZoneDaylightInfo.Equals.
        return clientInfo.DaylightInfo.Equals(timeZoneDaylightInfo);
    }

    /// <summary>
    /// Builds daylight info in the client's format by sampling the zone's offset on 1 January and 1
    /// July of the given year. It returns null when the two samples are equal, meaning the zone has
    /// no daylight shift that year.
    /// </summary>
    private static ClientTimeZoneDaylightInfo CalculateClientDaylightInfo(System.TimeZoneInfo timeZone, int year)
    {
        System.TimeSpan winterOffset = timeZone.GetUtcOffset(new System.DateTime(year, 1, 1));
        System.TimeSpan summerOffset = timeZone.GetUtcOffset(new System.DateTime(year, 7, 1));
        if (winterOffset == summerOffset)
        {
            return null;
        }
        else if (summerOffset > winterOffset)
        {
            // Northern case: winter +1:00 and summer +2:00 give a Delta of 60. The start is
            // searched in February to June, and the end in August to December.
            int delta = (int)(summerOffset.Subtract(winterOffset).TotalMinutes);
            ClientTimeZoneDaylightTransitionTime startDate = GetTransitionTime(year, 1, 6, winterOffset, timeZone);
            ClientTimeZoneDaylightTransitionTime endDate = GetTransitionTime(year, 7, 12, summerOffset, timeZone);
            return new ClientTimeZoneDaylightInfo(delta, startDate, endDate);
        }
        else
        {
            // Southern case: July holds the standard offset, so the start is searched in August to
            // December and the end in February to June. Delta is the winter offset minus the
            // summer offset.
            int delta = (int)(winterOffset.Subtract(summerOffset).TotalMinutes);
            ClientTimeZoneDaylightTransitionTime startDate = GetTransitionTime(year, 7, 12, summerOffset, timeZone);
            ClientTimeZoneDaylightTransitionTime endDate = GetTransitionTime(year, 1, 6, winterOffset, timeZone);
            return new ClientTimeZoneDaylightInfo(delta, startDate, endDate);
        }
    }

    /// <summary>
    /// Finds the last date, sampled at midnight, that still has startOffset, within the months
    /// after monthStart up to monthEnd. It first checks the 1st of each month to find the first
    /// month whose 1st has a different offset. It then walks the month before it day by day.
    /// </summary>
    private static ClientTimeZoneDaylightTransitionTime GetTransitionTime(int year, int monthStart, int monthEnd, System.TimeSpan startOffset, System.TimeZoneInfo timeZone)
    {
        for (int month = monthStart + 1; month <= monthEnd; month++)
        {
            System.DateTime date = new System.DateTime(year, month, 1);
            System.TimeSpan offset = timeZone.GetUtcOffset(date);
            if (startOffset != offset)
            {
                int previousMonthDaysCount = System.DateTime.DaysInMonth(year, month - 1);
                for (int day = 2; day <= previousMonthDaysCount; day++)
                {
                    date = new System.DateTime(year, month - 1, day);
                    offset = timeZone.GetUtcOffset(date);
                    if (startOffset != offset)
                    {
                        // day is the first date with the new offset, so day - 1 is the last date
                        // with the old one. For example, if midnight on 31 March is the first with
                        // the new offset, the result is month 3, day 30.
                        return new ClientTimeZoneDaylightTransitionTime(month - 1, day - 1);
                    }
                }
                // No date from the 2nd onward differs, so the change falls between the last day of
                // this month and the 1st of the next, and the last day is returned.
                return new ClientTimeZoneDaylightTransitionTime(month - 1, previousMonthDaysCount);
            }
        }
        // No change was found anywhere in the range, so the last day of monthEnd is returned.
        return new ClientTimeZoneDaylightTransitionTime(monthEnd, System.DateTime.DaysInMonth(year, monthEnd));
    }

    /// <summary>
    /// Used as the Id and as every display name of each custom zone built here.
    /// </summary>
    private const string CustomZoneName = "Client Custom Zone";

    /// <summary>
    /// Maps (base offset in minutes, has daylight saving, southern hemisphere) to a system zone Id;
    /// for example, (60, true, false) maps to W. Europe Standard Time. A hit is only a candidate
    /// that GetTimeZoneInfo checks before returning it. Each triple must be unique, because the
    /// collection initializer calls Add, which throws on a repeated key when the type is first
    /// initialized.
    /// </summary>
    private static readonly Dictionary<ZoneInfoKey, string> knownZones = new Dictionary<ZoneInfoKey, string>()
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
            {new ZoneInfoKey(840, false, false), "Line Islands Standard Time"}
    };
}
