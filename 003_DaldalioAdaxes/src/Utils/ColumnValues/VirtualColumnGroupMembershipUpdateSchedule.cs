/*
 * Adds a column showing the membership update schedule of a rule-based group. GetRawValue returns
 * the schedule as the raw XML string from adm-GroupMembershipUpdateScheduleXml. FormatValue and
 * GetGroupForValue each deserialize that XML into an IAdmRecurrencePattern. One turns it into a
 * readable description and the other groups by recurrence kind. Sorting uses a dedicated comparer
 * instead of plain string order.
 */
using System;
using System.Collections;
using System.Text;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Utils.ColumnValues
{
	#region VirtualColumnGroupMembershipUpdateSchedule

	internal class VirtualColumnGroupMembershipUpdateSchedule : VirtualColumnGroupMembership
	{
		public override string ColumnTitle
		{
			get
			{
				return LocalizationContext.Current.GetString(InjectableResourceId.AdaxesVirtualColumnGroupMembershipUpdateSchedule);
			}
		}

		public override SyntaxType Syntax
		{
			get
			{
				return SyntaxType.String;
			}
		}

		/// <summary>
		/// Rows are sorted by AdsUpdateScheduleComparer rather than by comparing the XML text that
		/// GetRawValue returns.
		/// </summary>
		public override IComparer ValueComparer
		{
			get
			{
				return AdsUpdateScheduleComparer.Instance;
			}
		}

		/// <summary>
		/// Like the duration column, this yields a value only for groups that pass
		/// IsRuleBasedGroup, and it keeps just the first string of the property.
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

			if (!searchResult.ContainsProperty("adm-GroupMembershipUpdateScheduleXml"))
			{
				return null;
			}

			object[] rawResult = (object[])searchResult.GetPropertyByName("adm-GroupMembershipUpdateScheduleXml").Values;
			if (rawResult.Length == 0)
			{
				return null;
			}

			return (string)rawResult[0];
		}

		public override string FormatValue(object value)
		{
			if (value == null)
			{
				return null;
			}

			// The XML is parsed again on every call, because the raw value is kept only as a
			// string.
			return UpdateScheduleDescriptionBuilder.BuildScheduleDescription(GetUpdateSchedule((string)value));
		}

		/// <summary>
		/// A missing schedule gets order 1000, the same order as an unrecognised recurrence type in
		/// GetRecurrenceTypeGroup, so both sort last.
		/// </summary>
		public override ColumnValueGroup? GetGroupForValue(object value, string objectType)
		{
			if (value == null)
			{
				return new ColumnValueGroup(LocalizationContext.Current.GetString(InjectableResourceId.Unspecified), 1000);
			}

			return GetRecurrenceTypeGroup(GetUpdateSchedule((string)value));
		}

		protected override string[] GetPropertiesToLoadInner()
		{
			return new[]
			{
				"adm-GroupMembershipUpdateScheduleXml"
			};
		}

		#region Private Methods
		/// <summary>
		/// The string is encoded to UTF-8 bytes because XmlSerializationHelper deserializes from a
		/// byte array. The result is cast directly, so any other deserialized type throws
		/// InvalidCastException.
		/// </summary>
		private static IAdmRecurrencePattern GetUpdateSchedule(string updateScheduleXml)
		{
			return (IAdmRecurrencePattern)XmlSerializationHelper.DeserializeObject(Encoding.UTF8.GetBytes(updateScheduleXml));
		}

		/// <summary>
		/// Gets column value group by IAdmRecurrencePattern.RecurrenceType for updateSchedule.
		/// </summary>
		private static ColumnValueGroup GetRecurrenceTypeGroup(IAdmRecurrencePattern updateSchedule)
		{
			// Recurring kinds get orders 0 to 5, from Once up to Monthly. Never gets 999 so it
			// follows every real schedule, and anything unrecognised gets 1000 to come after
			// Never.
			string title;
			int order;
			switch (updateSchedule.RecurrenceType)
			{
				case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_NONE:
					title = LocalizationContext.Current.GetString(InjectableResourceId.Never);
					order = 999;
					break;
				case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_ONCE:
					title = LocalizationContext.Current.GetString(InjectableResourceId.Once);
					order = 0;
					break;
				case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_MINUTELY:
					title = LocalizationContext.Current.GetString(InjectableResourceId.Minutely);
					order = 1;
					break;
				case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_HOURLY:
					title = LocalizationContext.Current.GetString(InjectableResourceId.Hourly);
					order = 2;
					break;
				case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_DAILY:
					title = LocalizationContext.Current.GetString(InjectableResourceId.Daily);
					order = 3;
					break;
				case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_WEEKLY:
					title = LocalizationContext.Current.GetString(InjectableResourceId.Weekly);
					order = 4;
					break;
				case ADM_RECURRENCEPATTERNTYPE_ENUM.ADM_RECURRENCEPATTERNTYPE_MONTHLY:
					title = LocalizationContext.Current.GetString(InjectableResourceId.Monthly);
					order = 5;
					break;
				default:
					title = LocalizationContext.Current.GetString(InjectableResourceId.Unspecified);
					order = 1000;
					break;
			}

			return new ColumnValueGroup(title, order);
		}
		#endregion Private Methods
	}

	#endregion VirtualColumnGroupMembershipUpdateSchedule
}
