/*
 * Adds a column showing how long the last membership update of a rule-based group took, read from
 * the adm-GroupMembershipLastUpdateDuration property. GetRawValue returns the first stored value,
 * but only for groups that pass IsRuleBasedGroup; all other objects get null. FormatValue and
 * GetGroupForValue both treat the value as a tick count (100-nanosecond units) converted to a
 * TimeSpan. One renders it as a clock-style string and the other sorts it into one of several
 * ordered duration buckets.
 */
using System;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Utils.ColumnValues
{
	#region VirtualColumnGroupMembershipUpdateDuration

	internal class VirtualColumnGroupMembershipUpdateDuration : VirtualColumnGroupMembership
	{
		public override string ColumnTitle
		{
			get
			{
				return LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnGroupMembershipUpdateDuration);
			}
		}

		public override SyntaxType Syntax
		{
			get
			{
				return SyntaxType.Int64;
			}
		}

		/// <summary>
		/// The object-type check runs before the property lookup, so non-groups and groups that are
		/// not rule-based yield null even when the property is present.
		/// </summary>
		public override object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context)
		{
			if (searchResult == null)
			{
				return null;
			}

			if (!IsGroup(searchResult.ObjectType) || !IsRuleBasedGroup(searchResult))
			{
				return null;
			}

			if (!searchResult.ContainsProperty("adm-GroupMembershipLastUpdateDuration"))
			{
				return null;
			}

			object rawResult = searchResult.GetPropertyByName("adm-GroupMembershipLastUpdateDuration").Values;
			if (rawResult == null)
			{
				return null;
			}

			// Only the first value of the property is used; an empty value array also gives null.
			object[] result = (object[])rawResult;
			if (result.Length > 0)
			{
				return result[0];
			}

			return null;
		}

		public override string FormatValue(object value)
		{
			if (value == null)
			{
				return null;
			}

			// Only a boxed long passes this check; a value of any other numeric type formats as
			// null.
			long? timeSpan = value as long?;
			if (timeSpan == null)
			{
				return null;
			}

			TimeSpan ts = new TimeSpan(timeSpan.Value);
			string res;
			// Total hours replaces the hour field so durations of a day or more are not wrapped:
			// 3725 s gives "01:02:05" and 25 h gives "25:00:00", while 125 s stays under an hour
			// and gives "02:05".
			if (ts.TotalHours >= 1)
			{
				res = String.Format(LocalizationContext.Current.CultureInfo, "{0:D2}:{1:D2}:{2:D2}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
			}
			else
			{
				res = String.Format(LocalizationContext.Current.CultureInfo, "{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
			}

			return res;
		}

		/// <summary>
		/// Null and non-long values share the Unspecified group with order 1001, which sorts after
		/// the longest bucket (1000).
		/// </summary>
		public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
		{
			if (value == null)
			{
				return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Unspecified), 1001);
			}

			long? ticks = value as long?;
			if (ticks == null)
			{
				return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Unspecified), 1001);
			}

			TimeSpan timeSpan = new TimeSpan(ticks.Value);
			return GetGroup(timeSpan);
		}

		protected override string[] GetPropertiesToLoadInner()
		{
			return new[]
			{
				"adm-GroupMembershipLastUpdateDuration",
			};
		}

		#region Private Methods

		/// <summary>
		/// Thresholds are checked from smallest to largest and the first match wins, so each bucket
		/// is really a range. For example, 45 s fails the 1, 5 and 30 second tests and lands in
		/// LessThanMinute (order 3), and exactly 1 s lands in LessThanFiveSeconds. Orders rise with
		/// duration so that groups sort from shortest to longest.
		/// </summary>
		private static ColumnValueGroup GetGroup(TimeSpan timeSpan)
		{
			if (timeSpan.TotalSeconds < 1)
			{
				return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.LessThanSecond), 0);
			}

			if (timeSpan.TotalSeconds < 5)
			{
				return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.LessThanFiveSeconds), 1);
			}

			if (timeSpan.TotalSeconds < 30)
			{
				return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.LessThanThirtySeconds), 2);
			}

			if (timeSpan.TotalMinutes < 1)
			{
				return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.LessThanMinute), 3);
			}

			if (timeSpan.TotalMinutes < 2)
			{
				return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.LessThanTwoMinutes), 4);
			}

			if (timeSpan.TotalMinutes < 5)
			{
				return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.LessThanFiveMinutes), 5);
			}

			if (timeSpan.TotalMinutes < 10)
			{
				return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.LessThanTenMinutes), 6);
			}

			if (timeSpan.TotalMinutes < 30)
			{
				return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.LessThanThirtyMinutes), 7);
			}

			if (timeSpan.TotalHours < 1)
			{
				return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.LessThanHour), 8);
			}

			return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.MoreThanHour), 1000);
		}
		#endregion Private Methods
	}

	#endregion VirtualColumnGroupMembershipUpdateDuration
}
