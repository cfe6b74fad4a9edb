/*
 * Encodes a week of logon permissions as 21 bytes with one bit per hour, and moves that data
 * between hex strings, a grid of panels and readable text. The shift math treats bit 0 of the
 * stored bytes as the first UTC hour of Sunday. GetLocalHoursBytes and GetUTCHoursBytes rotate by
 * the culture's first weekday and the local offset, so bit 0 of the local array is the first hour
 * of the local week; they also rotate back. The toggle methods change a BitArray and the matching
 * Panel colors together, so both must use the same 0..167 hour positions. CreateControlData
 * captures the culture names, week start and offset that the other methods read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.LogonHours
{
	internal static class Helper
	{
		#region Constants

		internal const int HoursInByte = 8;
		/// <summary>
		/// Three bytes of eight bits cover one 24-hour day, and TotalDataBytes is seven such days:
		/// 21 bytes, or 168 bits.
		/// </summary>
		internal const int TotalHoursInDay = HoursInByte * 3;
		internal const int TotalDataBytes = 3 * 7;
		internal const int TotalDataBits = TotalDataBytes * HoursInByte;
		internal const int TotalDaysInWeek = 7;

		#endregion Constants

		#region Static Properties

		/// <summary>
		/// Day order of the stored data: a day's position here times 24 is the bit where that day
		/// begins before any local shift, e.g. Monday at index 1 begins at bit 24.
		/// </summary>
		internal static readonly List<DayOfWeek> UTCWeek = new List<DayOfWeek>
			{
				DayOfWeek.Sunday,
				DayOfWeek.Monday,
				DayOfWeek.Tuesday,
				DayOfWeek.Wednesday,
				DayOfWeek.Thursday,
				DayOfWeek.Friday,
				DayOfWeek.Saturday,
			};

		internal static Color PermittedColor
		{
			get
			{
				return SystemColors.HotTrack;
			}
		}

		internal static Color DeniedColor
		{
			get
			{
				return SystemColors.ControlLight;
			}
		}

		internal static Color CellBorderColor
		{
			get
			{
				return SystemColors.Control;
			}
		}

		#endregion Static Properties

		#region Static Methods

		/// <summary>
		/// Null or empty counts as convertible because Convert(string) turns it into an all-denied
		/// week; any other string is accepted only if the hex parse does not throw.
		/// </summary>
		internal static bool CanConvert(string data)
		{
			if (string.IsNullOrEmpty(data))
			{
				return true;
			}

			try
			{
				Daldalio.Adaxes.Utils.Transform.FromHexString(data);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Pads a shorter array with zero bytes (denied hours) or drops bytes past the 21st, so the
		/// hex text describes exactly one week; returns an empty string if hex encoding throws.
		/// </summary>
		internal static string Convert(byte[] value)
		{
			byte[] data = new byte[TotalDataBytes];
			int len = value.Length;
			if (len > TotalDataBytes)
			{
				len = TotalDataBytes;
			}
			Array.Copy(value, data, len);
			try
			{
				string hexString = Daldalio.Adaxes.Utils.Transform.ToHexString(data);
				return hexString;
			}
			catch (Exception)
			{
			}
			return string.Empty;
		}

		/// <summary>
		/// Never throws on bad input: empty text and unparseable hex both give 21 zero bytes, and
		/// parsed data is padded or truncated to 21 bytes like the byte overload.
		/// </summary>
		internal static byte[] Convert(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return new byte[TotalDataBytes];
			}
			try
			{
				byte[] byteArray = Daldalio.Adaxes.Utils.Transform.FromHexString(value);
				byte[] data = new byte[TotalDataBytes];
				int len = byteArray.Length;
				if (len > TotalDataBytes)
				{
					len = TotalDataBytes;
				}
				Array.Copy(byteArray, data, len);
				return data;
			}
			catch (Exception)
			{
			}
			return new byte[TotalDataBytes];
		}

		/// <summary>
		/// Empty and non-hex values give an empty string instead of the text for a denied week.
		/// </summary>
		internal static string ConvertValueToDisplayString(string data)
		{
			if (string.IsNullOrEmpty(data))
			{
				return string.Empty;
			}

			if (!CanConvert(data))
			{
				return string.Empty;
			}

			byte[] values = Convert(data);

			ControlData controlData = CreateControlData(values);
			string text = LogonHoursVisualizer.AsStringSmart(controlData);

			return text;
		}

		/// <summary>
		/// Returns a week whose bit i is bit i + shift of the input, reading past bit 167 from a
		/// second copy of the week so the result wraps. A negative shift becomes 168 + shift, so
		/// the shift must lie in -168..168 and the input must be 21 bytes. Example: shift 3 makes
		/// new bit 0 the old bit 3, and shift -3 (165) makes new bit 0 the old bit 165.
		/// </summary>
		internal static byte[] Rotate(byte[] weekBytes, int shiftInHours)
		{
			if (shiftInHours < 0)
			{
				shiftInHours = TotalDataBits + shiftInHours;
			}

			BitArray newWeekBits = new BitArray(TotalDataBits, false);
			BitArray doubleWeekBits = new BitArray((weekBytes.Concat(weekBytes)).ToArray());
			for (int i = 0; i < TotalDataBits; i++)
			{
				newWeekBits[i] = doubleWeekBits[i + shiftInHours];
			}

			byte[] shiftedBytes = new byte[TotalDataBytes];
			newWeekBits.CopyTo(shiftedBytes, 0);

			return shiftedBytes;
		}

		/// <summary>
		/// A day is a row of 24 bits starting at rowIndex * 24. The flag ends up true if any hour
		/// in the row is denied, so a partly or fully denied row becomes all permitted, and a fully
		/// permitted row becomes all denied.
		/// </summary>
		internal static void SmartToggleRow(BitArray bits, Panel[] bitsPanels, int rowIndex)
		{
			int[] index = new int[TotalHoursInDay];
			bool allAreTheSame = false;

			int begin = rowIndex * TotalHoursInDay;
			int end = begin + TotalHoursInDay;

			for (int i = begin; i < end; i++)
			{
				index[i - begin] = i;
				allAreTheSame = allAreTheSame || !bits[i];
			}

			SetBit(bits, bitsPanels, allAreTheSame, index);
		}

		/// <summary>
		/// A column is one hour across the seven days, at bits colIndex, colIndex + 24, up to
		/// colIndex + 144; the same any-denied rule decides whether they are all set or all
		/// cleared.
		/// </summary>
		internal static void SmartToggleCol(BitArray bits, Panel[] bitsPanels, int colIndex)
		{
			int[] index = new int[TotalDaysInWeek];
			bool allAreTheSame = false;

			for (int i = 0; i < TotalDaysInWeek; i++)
			{
				int iii = colIndex + i * TotalHoursInDay;
				index[i] = iii;
				allAreTheSame = allAreTheSame || !bits[iii];
			}

			SetBit(bits, bitsPanels, allAreTheSame, index);
		}

		/// <summary>
		/// Same rule over the whole week; SetBit with no indexes touches all 168 bits.
		/// </summary>
		internal static void SmartToggle(BitArray bits, Panel[] bitsPanels)
		{
			bool allAreTheSame = bits.OfType<bool>().Any(b => !b);
			SetBit(bits, bitsPanels, allAreTheSame);
		}

		internal static void ToggleBit(BitArray bits, Panel[] bitsPanels, int bitIndex)
		{
			bool newValue = !bits[bitIndex];

			SetBit(bits, bitsPanels, newValue, bitIndex);
		}

		/// <summary>
		/// Keeps each bit and its panel color in step. An empty index list means every bit of the
		/// week, and each index must be valid for both bits and bitsPanels.
		/// </summary>
		internal static void SetBit(
			BitArray bits,
			Panel[] bitsPanels,
			bool value,
			params int[] bitsIndexes)
		{
			if (bitsIndexes.Length == 0)
			{
				bitsIndexes = new int[TotalDataBits];
				for (int i = 0; i < TotalDataBits; i++)
				{
					bitsIndexes[i] = i;
				}
			}
			foreach (int index in bitsIndexes)
			{
				bits[index] = value;

				Panel panel = bitsPanels[index];
				panel.BackColor = value ? PermittedColor : DeniedColor;
			}
		}

		/// <summary>
		/// Repaints every panel from its bit, so bitsPanels needs at least bits.Length entries.
		/// </summary>
		internal static void RefreshPanels(BitArray bits, Panel[] bitsPanels)
		{
			for (int i = 0; i < bits.Length; i++)
			{
				Panel panel = bitsPanels[i];
				panel.BackColor = bits[i] ? PermittedColor : DeniedColor;
			}
		}

		/// <summary>
		/// hourAs24 + 1 may be 24, which GetHourText wraps to 0, so the last column ends at
		/// midnight.
		/// </summary>
		internal static string GetHourColumnTooltipText(int hourAs24)
		{
			string format = Strings.LogonHoursColumnTemplate;

			string startTime = GetHourText(hourAs24);
			string endTime = GetHourText(hourAs24 + 1);

			string text = string.Format(CultureInfo.InvariantCulture, format, startTime, endTime);
			return text;
		}

		/// <summary>
		/// bitIndex is a position in the local week: bitIndex / 24 picks the day through
		/// GetLocalWeek and bitIndex % 24 picks the hour, e.g. 50 is the third local day, 2:00 to
		/// 3:00.
		/// </summary>
		internal static string GetBitPanelToolTipText(ControlData data, int bitIndex)
		{
			string format = Strings.LogonHoursDayTemplate;

			int localWeekDayIndex = bitIndex / TotalHoursInDay;
			DayOfWeek[] localWeek = GetLocalWeek(data);
			DayOfWeek day = localWeek[localWeekDayIndex];
			string dayName = data.DayOfWeekNames[(int)day];

			int hourAs24 = bitIndex % TotalHoursInDay;
			string startTime = GetHourText(hourAs24);
			string endTime = GetHourText(hourAs24 + 1);

			string text = string.Format(CultureInfo.InvariantCulture, format, dayName, startTime, endTime);
			return text;
		}

		/// <summary>
		/// Only the hour is shown, using the culture's time pattern without seconds; the modulo
		/// maps 24 to 0.
		/// </summary>
		internal static string GetHourText(int hourAs24)
		{
			DateTime time = new DateTime(1, 1, 1, hourAs24 % TotalHoursInDay, 0, 0);
			string text = ToHackShortTime(time).Trim();
			return text;
		}

		/// <summary>
		/// A null culture counts as 24-hour; otherwise the long time pattern must contain "H:".
		/// </summary>
		internal static bool Is24H(CultureInfo ci)
		{
			if (ci == null)
			{
				return true;
			}

			string pattern = ci.DateTimeFormat.LongTimePattern;
			bool is24H = pattern.IndexOf("H:", StringComparison.Ordinal) >= 0;
			return is24H;
		}

		/// <summary>
		/// Removes the seconds field from the culture's long time pattern and collapses doubled
		/// spaces this may leave, e.g. "h:mm:ss tt" becomes "h:mm tt".
		/// </summary>
		internal static string ToHackShortTime(this DateTime time)
		{
			CultureInfo cic = CultureInfo.CurrentCulture;
			string timePattern = cic.DateTimeFormat.LongTimePattern;
			timePattern = timePattern.Replace(":ss", string.Empty)
				.Replace(":s", string.Empty);
			timePattern = timePattern.Replace("  ", " ").Replace("  ", " ");
			string text = time.ToString(timePattern, cic);
			return text;
		}

		/// <summary>
		/// Takes the smaller of the 1 January and 1 July offsets, so daylight saving is ignored in
		/// either hemisphere. It then rounds 30 or more minutes up to the next hour and negates the
		/// result. UTC+5:30 gives 5 + 1 = 6 and returns -6; UTC-5 returns 5.
		/// </summary>
		public static int GetLocalToGMTHoursShift()
		{
			DateTimeOffset now = DateTimeOffset.Now;
			DateTimeOffset winter = new DateTimeOffset(new DateTime(now.Year, 1, 1));
			DateTimeOffset summer = new DateTimeOffset(new DateTime(now.Year, 7, 1));

			TimeSpan smallestOffset = winter.Offset;
			if (summer.Offset < smallestOffset)
			{
				smallestOffset = summer.Offset;
			}

			int localShiftToGMT = smallestOffset.Hours;
			if (smallestOffset.Minutes > 29)
			{
				localShiftToGMT++;
			}

			return -localShiftToGMT;
		}

		/// <summary>
		/// Full rotation from UTC storage to the local grid: 24 hours for each day that WeekStart
		/// lies after Sunday, plus the local shift. Example: a Monday start in UTC+2 gives 24 - 2 =
		/// 22, so local bit 0 (Monday 0:00 local) reads stored bit 22, which is Sunday 22:00 UTC.
		/// </summary>
		private static int GetCompleteShiftInHours(ControlData controlData)
		{
			int zeroDaysShiftInBytes = 3 * UTCWeek.IndexOf(controlData.WeekStart);
			int completeShift = HoursInByte * zeroDaysShiftInBytes + controlData.LocalToGMTHoursShift;
			return completeShift;
		}

		public static byte[] GetLocalHoursBytes(ControlData controlData)
		{
			int completeShift = GetCompleteShiftInHours(controlData);
			byte[] localHoursBytes = Rotate(controlData.UtcHoursBytes, completeShift);
			return localHoursBytes;
		}

		/// <summary>
		/// Rotating by the negated shift undoes GetLocalHoursBytes, so edits made on the local grid
		/// return to UTC order.
		/// </summary>
		public static byte[] GetUTCHoursBytes(ControlData controlData, byte[] localWeekBytes)
		{
			int completeShift = GetCompleteShiftInHours(controlData);
			byte[] utcBytes = Rotate(localWeekBytes, -completeShift);
			return utcBytes;
		}

		/// <summary>
		/// Walks two copies of the Sunday-first week starting from WeekStart, so a Monday start
		/// yields Monday through Sunday; index 0 is the day of the grid's first row.
		/// </summary>
		internal static DayOfWeek[] GetLocalWeek(ControlData data)
		{
			DayOfWeek[] DaysOfWeek =
				UTCWeek
				.Concat(UTCWeek)
				.SkipWhile(d => d != data.WeekStart)
				.Take(TotalDaysInWeek)
				.ToArray();
			return DaysOfWeek;
		}

		public static string GetShortWeekDayName(ControlData data, int localWeekDayIndex)
		{
			DayOfWeek[] daysOfWeek = GetLocalWeek(data);
			DayOfWeek day = daysOfWeek[localWeekDayIndex];
			// The name arrays are indexed by the DayOfWeek value, with Sunday as 0.
			string dayName = data.DayOfWeekShortNames[(int)day];
			return dayName;
		}

		public static string GetWeekDayName(ControlData data, int localWeekDayIndex)
		{
			DayOfWeek[] daysOfWeek = GetLocalWeek(data);
			DayOfWeek day = daysOfWeek[localWeekDayIndex];
			string dayName = data.DayOfWeekNames[(int)day];
			return dayName;
		}

		/// <summary>
		/// Reads CurrentCulture and the machine offset at call time; dataBytes is treated as
		/// UTC-ordered.
		/// </summary>
		internal static ControlData CreateControlData(byte[] dataBytes)
		{
			CultureInfo ci = CultureInfo.CurrentCulture;
			ControlData controlData = new ControlData
			{
				DayOfWeekNames = ci.DateTimeFormat.DayNames,
				DayOfWeekShortNames = ci.DateTimeFormat.AbbreviatedDayNames,
				Is24H = Is24H(ci),
				LocalToGMTHoursShift = GetLocalToGMTHoursShift(),
				UtcHoursBytes = dataBytes,
				WeekStart = ci.DateTimeFormat.FirstDayOfWeek,
			};
			return controlData;
		}

		#endregion Static Methods
	}
}
