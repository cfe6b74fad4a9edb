namespace Daldalio.Adaxes.Adsi
{
	using System;
	using System.Globalization;
	using System.Runtime.InteropServices;
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;
	using Interop.Adsi.ScheduledTasks;
	using Models;
	using Resources;
	using Daldalio.Adaxes.Utils;

	/// <summary>
	/// This class represents the recurrence pattern of scheduled task on a specified schedule.
	/// </summary>
	[ComVisible(true)]
	[Guid("83739F4F-792A-4A38-9D0D-A66FF6473EB8")]
	[Serializable]
	[XmlSchemaProvider(nameof(GetSchema))]
	public class AdmRecurrencePattern : IAdmRecurrencePattern, IXmlSerializable
	{
		#region XMLSerialization
		private const string xsdType = "AdmRecurrencePattern";
		private const string currentVersion = "1.0";
		private const string recurrenceTypeAttr = "recurrenceType";
		private const string patternStartDateTimeAttr = "patternStartDateTime";
		private const string notBeforeDateTimeAttr = "notBeforeDateTime";
		private const string intervalAttr = "interval";
		private const string dayOfWeekMaskAttr = "dayOfWeekMask";
		private const string dayOfMonthAttr = "dayOfMonth";
		#endregion

		#region Restrictions
		/// <summary>
		/// Interval min value
		/// </summary>
		internal const int MinInterval = 1;
		/// <summary>
		/// Interval max value
		/// </summary>
		internal const int MaxInterval = 1024;
		#endregion

		#region IAdmRecurrencePattern

		/// <summary>
		/// Type of recurrence
		/// (ADM: Application defined.)
		/// </summary>
		public ADM_RECURRENCEPATTERNTYPE_ENUM RecurrenceType
		{
			get { return type; }
			set { type = value; }
		}
		private ADM_RECURRENCEPATTERNTYPE_ENUM type;

		/// <summary>
		/// The start date and time of the pattern
		/// (ADM: Application defined.)
		/// </summary>
		public DateTime PatternStartDateTime
		{
			get
			{
				// Zero is the "never" marker and maps back to DateTime.MinValue instead of the
				// file-time epoch.
				if (startDateTimeUtc != 0)
				{
					return DateTime.FromFileTime(startDateTimeUtc);
				}

				return DateTime.MinValue;
			}

			set
			{
				// Stored as a UTC file time, with 0 meaning "never". Changing the start also
				// resets NotBeforeDateTime to now, so runs computed before the change are not
				// replayed.
				startDateTimeUtc = (IsNeverDate(value)) ? 0 : value.ToFileTime();
				NotBeforeDateTime = DateTime.Now;
			}
		}

		private long startDateTimeUtc;

		/// <summary>
		/// Indicates the date and time before which the CalcNextRunTime method will not calculate a time.
		/// (ADM: Application defined.)
		/// </summary>
		public DateTime NotBeforeDateTime
		{
			get
			{
				return DateTime.FromFileTime(notBeforeDateTimeUtc);
			}

			set
			{
				notBeforeDateTimeUtc = value.ToFileTime();
			}
		}

		/// <summary>
		/// Defaults to construction time, so a fresh pattern never schedules a run in the past.
		/// </summary>
		private long notBeforeDateTimeUtc = DateTime.Now.ToFileTime();

		/// <summary>
		/// The interval at which the task recurs.
		/// (ADM: Application defined.)
		/// </summary>
		public int Interval
		{
			get
			{
				return interval;
			}

			set
			{
				// Accepted range is 1 to 1024 inclusive; ReadXml writes the field directly and
				// skips this check.
				if (value < MinInterval || value > MaxInterval)
				{
					throw new ArgumentException(
						string.Format(CultureInfo.CurrentCulture,
						Strings.ErrorRecurrenceInvalidIntervalTemplate, MinInterval, MaxInterval));
				}

				interval = value;
			}
		}

		private int interval = 1;

		/// <summary>
		/// Days on which the task will recur.
		/// (ADM: Application defined.)
		/// </summary>
		public ADM_DAYSOFWEEK_ENUM DayOfWeekMask
		{
			get
			{
				return daysOfWeek;
			}

			set
			{
				daysOfWeek = value;
			}
		}

		private ADM_DAYSOFWEEK_ENUM daysOfWeek;

		/// <summary>
		/// Day of the month on which the task will recur (-1 for the last day of the month).
		/// (ADM: Application defined.)
		/// </summary>
		public int DayOfMonth
		{
			get
			{
				return dayOfMonth;
			}

			set
			{
				// Valid values are 1 to 31, or -1 for the last day of the month. A value such as
				// 31 only matches in months that have that day.
				if (value != -1 && (value < 1 || value > 31))
				{
					throw new FormatException(Strings.ErrorRecurrenceInvalidDayOfMonth);
				}

				dayOfMonth = value;
			}
		}

		private int dayOfMonth = 1;

		/// <summary>
		/// This method is used to calculate the next time the task runs.
		/// (ADM: Application defined.)
		/// </summary>
		/// <param name="lastRunTimeArg" />
		public DateTime CalcNextRunTime(DateTime lastRunTimeArg)
		{
			// A last run of MinValue, or at or before the minimum DATE, counts as "never run"; the
			// first run then falls at the pattern start.
			bool bLastRunTimeNever = IsNeverDate(lastRunTimeArg);
			DateTime patternStartTime = PatternStartDateTime;
			DateTime notBeforeTime = NotBeforeDateTime;

			switch (type)
			{
				case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_NONE:
					return DateTime.MinValue;

				case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_ONCE:
					if (bLastRunTimeNever)
					{
						return patternStartTime;
					}
					// A one-time task runs again only if the start was moved past the last run;
					// otherwise MinValue signals no further runs.
					if (lastRunTimeArg < patternStartTime)
					{
						return patternStartTime;
					}
					return DateTime.MinValue;

				case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_MINUTELY:
					{
						DateTime nextRunTime;
						if (bLastRunTimeNever)
						{
							nextRunTime = patternStartTime;
						}
						else
						{
							nextRunTime = lastRunTimeArg + TimeSpan.FromMinutes(interval);
						}
						// A computed time before the not-before limit is replaced by that limit
						// plus one interval unit rather than stepping forward in intervals.
						if (nextRunTime < notBeforeTime)
						{
							//	Run 60 sec after "not before" time to reflect manual re-run.
							nextRunTime = notBeforeTime + TimeSpan.FromMinutes(1);
						}
						return nextRunTime;
					}

				case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_HOURLY:
					{
						DateTime nextRunTime;
						if (bLastRunTimeNever)
						{
							nextRunTime = patternStartTime;
						}
						else
						{
							nextRunTime = lastRunTimeArg + TimeSpan.FromHours(interval);
						}
						if (nextRunTime < notBeforeTime)
						{
							//	Run one hour after "not before" time to reflect manual re-run.
							nextRunTime = notBeforeTime + TimeSpan.FromHours(1);
						}
						return nextRunTime;
					}

				case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_DAILY:
					{
						DateTime nextRunTime;
						if (bLastRunTimeNever)
						{
							nextRunTime = patternStartTime;
						}
						else
						{
							// The date comes from the last run and the time of day from the
							// pattern, so each run snaps back to the pattern's clock time.
							nextRunTime = new DateTime(
								lastRunTimeArg.Year, lastRunTimeArg.Month, lastRunTimeArg.Day,
								patternStartTime.Hour, patternStartTime.Minute, patternStartTime.Second);

							DateTime patternHMS = new DateTime(1, 1, 1,
								patternStartTime.Hour, patternStartTime.Minute, patternStartTime.Second);
							DateTime lastRunHMS = new DateTime(1, 1, 1,
								lastRunTimeArg.Hour, lastRunTimeArg.Minute, lastRunTimeArg.Second);

							int iDaysInterval = interval;
							//	If the pattern's HH:MM:SS is later then last run's one then the next
							//		 run should happen on a day which is less by one.
							if (patternHMS > lastRunHMS)
							{
								iDaysInterval = Math.Max(0, iDaysInterval - 1);
							}
							nextRunTime += TimeSpan.FromDays(iDaysInterval);
						}
						// Steps forward one day at a time, ignoring the interval, until the
						// not-before limit is reached.
						while (nextRunTime < notBeforeTime)
						{
							nextRunTime += TimeSpan.FromDays(1);
						}
						return nextRunTime;
					}

				case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_WEEKLY:
					{
						// An empty mask could never match a day, so MinValue is returned before
						// the search.
						if (daysOfWeek == 0)
						{
							//	No time available, since no days are mentioned.
							return DateTime.MinValue;
						}

						DateTime nextRunTime;
						if (bLastRunTimeNever)
						{
							nextRunTime = patternStartTime;
						}
						else
						{
							nextRunTime = new DateTime(
								lastRunTimeArg.Year, lastRunTimeArg.Month, lastRunTimeArg.Day,
								patternStartTime.Hour, patternStartTime.Minute, patternStartTime.Second);
							// Begins the next day so the day of the last run is never picked
							// twice; Interval plays no part in weekly recurrence.
							nextRunTime += TimeSpan.FromDays(1);
						}
						while (nextRunTime < notBeforeTime)
						{
							nextRunTime += TimeSpan.FromDays(1);
						}
						// Seven consecutive days cover every weekday once, so any non-empty mask
						// with a defined bit gets a hit.
						for (int iTryRunTimes = 0; iTryRunTimes < 7; ++iTryRunTimes)
						{
							if (IsAllowedDayOfWeek(nextRunTime.DayOfWeek))
							{
								//	The End! We have found the nearest suitable "next" run time.
								return nextRunTime;
							}
							nextRunTime += TimeSpan.FromDays(1);
						}

						//	No time available, since 7 days in a loop did
						//		not give any hit.
						return DateTime.MinValue;
					}

				case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_MONTHLY:
					{

						DateTime nextRunTime;
						if (bLastRunTimeNever)
						{
							nextRunTime = patternStartTime;
						}
						else
						{
							nextRunTime = new DateTime(
								lastRunTimeArg.Year, lastRunTimeArg.Month, lastRunTimeArg.Day,
								patternStartTime.Hour, patternStartTime.Minute, patternStartTime.Second);
							// Begins the day after the last run, so the same day of the month is
							// not chosen again.
							nextRunTime += TimeSpan.FromDays(1);
						}
						while (nextRunTime < notBeforeTime)
						{
							nextRunTime += TimeSpan.FromDays(1);
						}
						//	Lets loop 62 times - minimum month length plus maximum month length -
						//		until pattern's day of month hits.
						for (int iTryRunTimes = 0; iTryRunTimes < 62; ++iTryRunTimes)
						{
							if (dayOfMonth == nextRunTime.Day)
							{
								return nextRunTime;
							}

							// -1 matches whichever day is the last of its month, such as 28 or 29
							// for February.
							if (-1 == dayOfMonth
								&& DateTime.DaysInMonth(nextRunTime.Year, nextRunTime.Month) == nextRunTime.Day)
							{
								return nextRunTime;
							}

							nextRunTime += TimeSpan.FromDays(1);
						}

						//	No time available, since 62 days in a loop did not give any hit.
						return DateTime.MinValue;
					}

				default:
					//	Unexpected recurrence type value.
					throw new InvalidOperationException(Strings.ErrorUnexpectedRecurrenceType);
			}

		}

		#endregion

		#region IXmlSerializable

		public XmlSchema GetSchema()
		{
			return null;
		}

		public virtual void ReadXml(XmlReader reader)
		{
			ExceptionHelper.ThrowIfNull(reader, nameof(reader));

			if (XmlNodeType.Element != reader.NodeType)
			{
				throw new ArgumentException(Strings.ErrorCurrentNodeMustBeElement, nameof(reader));
			}

			// Each attribute is read as required; the stored values bypass the Interval and
			// DayOfMonth property checks.
			type = (ADM_RECURRENCEPATTERNTYPE_ENUM)XmlSerializationHelper.ReadIntAttribute(reader,
				recurrenceTypeAttr, null, true);

			// File times are kept raw, so a serialized pattern reloads exactly, including the
			// "never" value of 0.
			startDateTimeUtc = XmlSerializationHelper.ReadInt64Attribute(reader, patternStartDateTimeAttr,
				null, true).Value;

			notBeforeDateTimeUtc = XmlSerializationHelper.ReadInt64Attribute(reader, notBeforeDateTimeAttr,
				null, true).Value;

			interval = XmlSerializationHelper.ReadIntAttribute(reader, intervalAttr, null, true);

			daysOfWeek = (ADM_DAYSOFWEEK_ENUM)XmlSerializationHelper.ReadIntAttribute(reader,
				dayOfWeekMaskAttr, null, true);

			dayOfMonth = XmlSerializationHelper.ReadIntAttribute(reader, dayOfMonthAttr, null, true);
		}

		public virtual void WriteXml(XmlWriter writer)
		{
			ExceptionHelper.ThrowIfNull(writer, nameof(writer));

			// The xsi:type and the version go first so a reader can identify the format before the
			// data attributes.
			XmlSerializationHelper.WriteXsiTypeAttribute(writer,
				new XmlQualifiedName(xsdType, "http://schemas.example/adaxes"));
			XmlSerializationHelper.WriteVersionAttribute(writer, currentVersion);

			//	Write RecurrenceType
			XmlSerializationHelper.WriteIntAttribute(writer, recurrenceTypeAttr, null, (int)type);

			//	Write PatternStartDateTime
			XmlSerializationHelper.WriteInt64Attribute(writer, patternStartDateTimeAttr,
				null, startDateTimeUtc);

			//	Write NotBeforeDateTime
			XmlSerializationHelper.WriteInt64Attribute(writer, notBeforeDateTimeAttr,
				null, notBeforeDateTimeUtc);

			//	Write Interval
			XmlSerializationHelper.WriteIntAttribute(writer, intervalAttr, null, interval);

			//	Write DayOfWeekMask
			XmlSerializationHelper.WriteIntAttribute(writer, dayOfWeekMaskAttr,
				null, (int)daysOfWeek);

			//	Write DayOfMonth
			XmlSerializationHelper.WriteIntAttribute(writer, dayOfMonthAttr, null, dayOfMonth);
		}

		public static XmlQualifiedName GetSchema(XmlSchemaSet schemas)
		{
			if (schemas == null)
			{
				throw new ArgumentNullException(nameof(schemas));
			}

			schemas.Add(XmlSerializationHelper.AdaxesCoreSchema);
			return new XmlQualifiedName(xsdType, "http://schemas.example/adaxes");
		}

		#endregion

		#region Other Methods
		public static RecurrencePatternDto ToDto(IAdmRecurrencePattern source, TimeZoneInfo timeZone = null)
		{
			if (source == null)
			{
				return null;
			}

			DateTime startTime = source.PatternStartDateTime;
			// MinValue, meaning "never", is left unconverted, so the result shows hour and minute
			// 0.
			if (startTime != DateTime.MinValue && timeZone != null)
			{
				startTime = TimeZoneInfo.ConvertTime(startTime, timeZone);
			}

			// Only hour and minute are carried; the date and the seconds are dropped.
			var startTimeDto = new Models.Utils.TimeDataDto(startTime.Hour, startTime.Minute);

			return new RecurrencePatternDto(
				(RecurrencePatternType)source.RecurrenceType,
				startTimeDto,
				source.Interval,
				(DaysOfWeekType)source.DayOfWeekMask,
				source.DayOfMonth);
		}

		public void FromDto(RecurrencePatternDto dto, TimeZoneInfo timeZone = null)
		{
			ExceptionHelper.ThrowIfNull(dto, nameof(dto));

			var startTime = DateTime.MinValue;
			// Only these types keep a start time. Every other type is given MinValue, which
			// PatternStartDateTime stores as "never".
			if (dto.Type == RecurrencePatternType.Daily || dto.Type == RecurrencePatternType.Weekly
				|| dto.Type == RecurrencePatternType.Monthly)
			{
				// учитываем timeZone при конвертации времени начала выполнения задачи
				// в utc время, которое потом сохранится локально
				var now = DateTime.Now;
				// Today's date is combined with the requested clock time; the Unspecified kind
				// lets ConvertTime treat it as time in the given zone.
				startTime = new DateTime(now.Year, now.Month, now.Day, dto.StartTime.Value.Hour, dto.StartTime.Value.Minute, 0, 0, DateTimeKind.Unspecified);
				if (timeZone != null)
				{
					// Converted from the caller's zone into server local time before it is stored
					// as a file time.
					startTime = TimeZoneInfo.ConvertTime(startTime, timeZone, TimeZoneInfo.Local);
				}
			}

			RecurrenceType = (ADM_RECURRENCEPATTERNTYPE_ENUM)dto.Type;
			// Setting the start also moves NotBeforeDateTime to now.
			PatternStartDateTime = startTime;

			#region switch (dto.Type)
			switch (dto.Type)
			{
				case RecurrencePatternType.Hourly:
				case RecurrencePatternType.Daily:
				case RecurrencePatternType.Minutely:
					{
						// These setters validate, so a value out of range throws after the type
						// and start time have already changed.
						Interval = dto.Interval;
						break;
					}
				case RecurrencePatternType.Weekly:
					{
						DayOfWeekMask = (ADM_DAYSOFWEEK_ENUM)dto.DayOfWeekMask;
						break;
					}
				case RecurrencePatternType.Monthly:
					{
						DayOfMonth = dto.DayOfMonth;
						break;
					}
			}
			#endregion
		}

		#endregion

		#region Helpers
		/// <summary>
		/// Each .NET weekday is mapped to its own bit in the mask; the test succeeds when that bit
		/// is set.
		/// </summary>
		bool IsAllowedDayOfWeek(DayOfWeek dayOfWeek)
		{

			switch (dayOfWeek)
			{
				case DayOfWeek.Sunday:
					return (daysOfWeek & ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_SUNDAY) != 0;
				case DayOfWeek.Monday:
					return (daysOfWeek & ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_MONDAY) != 0;
				case DayOfWeek.Tuesday:
					return (daysOfWeek & ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_TUESDAY) != 0;
				case DayOfWeek.Wednesday:
					return (daysOfWeek & ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_WEDNESDAY) != 0;
				case DayOfWeek.Thursday:
					return (daysOfWeek & ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_THURSDAY) != 0;
				case DayOfWeek.Friday:
					return (daysOfWeek & ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_FRIDAY) != 0;
				case DayOfWeek.Saturday:
					return (daysOfWeek & ADM_DAYSOFWEEK_ENUM.ADM_DAYSOFWEEK_SATURDAY) != 0;
				default:
					return false;
			}
		}

		/// <summary>
		/// Checks whether the specified date is {NEVER} or its v equivalents.
		/// </summary>
		/// <param name="date">The date to check out on "never" meaning.</param>
		/// <returns><c>true</c> if the specified date is "never"; otherwise, <c>false</c>.</returns>
		private static bool IsNeverDate(DateTime date)
		{
			// Both DateTime.MinValue and any date at or before the minimum DATE count as "never".
			return DateTime.MinValue == date || date <= Transform.MinDATE;
		}


		#endregion
	}
}
