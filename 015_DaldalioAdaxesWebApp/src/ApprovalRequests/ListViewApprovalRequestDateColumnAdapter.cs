/*
 * Shows an approval request date attribute in a list view column as relative text such as today,
 * yesterday or some days ago. The raw attribute is requested through the fetch builder, and both
 * the value sent to the client and filter matching go through GetClientValue. Filtering is
 * therefore done against the same localized text the user sees. The stored value is read as a file
 * time, moved to local time and compared with the current local date.
 */
namespace Daldalio.Adaxes.Web.App.ApprovalRequests
{
	using System;
	using System.Globalization;

	using Directory.Schema;
	using Utils;
	using Web.Core.ListItems;
	using Web.Core.ListView;
	using Web.Core.ListView.Columns;
	using Web.Core.ListView.DataSource;

	/// <summary>
	/// Provides the base implementation of the <see cref="IListViewColumnAdapter{TItem, TValues}"/> interface
	/// for <see cref="ApprovalRequest"/> item type and attributes of <see cref="SyntaxType.DateTime"/> syntax.
	/// </summary>
	public class ListViewApprovalRequestDateColumnAdapter : ListViewDirectoryPropertyColumnAdapter
	{
		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="ListViewApprovalRequestDateColumnAdapter "/>.
		/// </summary>
		/// <param name="columnName">The name of LDAP attribute.</param>
		/// <param name="context">The context for creating column adapters.</param>
		public ListViewApprovalRequestDateColumnAdapter(string columnName, ListViewColumnAdapterContext context)
			: base(columnName, SyntaxType.DateTime, context)
		{ }

		///<inheritdoc/>
		public override void AddRequiredFetchInfo(ListViewItemFetchInfoBuilder fetchInfoBuilder,
			AddRequiredFetchInfoPurpose purpose)
		{
			if (fetchInfoBuilder == null)
			{
				throw new ArgumentNullException(nameof(fetchInfoBuilder));
			}

			fetchInfoBuilder.AddDataField(ColumnName);
		}

		///<inheritdoc/>
		public override object GetClientDataFieldValue(ListItem item, IListItemValues itemValues)
		{
			if (itemValues == null)
			{
				throw new ArgumentNullException(nameof(itemValues));
			}

			return this.GetClientValue(itemValues);
		}

		///<inheritdoc/>
		public override bool DoValuesMatchFilter(ListItem item, IListItemValues itemValues, string filterTerm)
		{
			if (itemValues == null)
			{
				throw new ArgumentNullException(nameof(itemValues));
			}

			ExceptionHelper.ThrowIfNullOrEmpty(filterTerm, nameof(filterTerm));
			// The filter term is matched against the formatted text, not against the raw file
			// time.
			return DoesValueMatchFilter(this.GetClientValue(itemValues), filterTerm);
		}

		private string GetClientValue(IListItemValues itemValues)
		{
			var now = DateTime.UtcNow;
			// The current time is converted the same way as the stored value, so that both
			// calendar dates are compared in the same time zone.
			now = LocalizationContext.Current.ConvertToLocalDateTime(now);
			var value = itemValues.GetColumnValue(this.ColumnName);
			if (value == null)
			{
				return this.Context.ResourceProvider.GetString("Common.NA");
			}

			// The value must be a boxed long, because the cast unboxes it directly; it is read as
			// 100-nanosecond ticks since 1601 UTC.
			var dt = DateTime.FromFileTimeUtc((long)value);
			dt = LocalizationContext.Current.ConvertToLocalDateTime(dt);

			if (dt.Year == now.Year && dt.Month == now.Month && dt.Day == now.Day)
			{
				return string.Format(
					CultureInfo.CurrentCulture,
					this.Context.ResourceProvider.GetString("Common.DateTimeToday_Srv"),
					dt.ToString("t", CultureInfo.CurrentCulture));
			}

			// Adding one day and checking whether the result falls on today detects yesterday; for
			// example, 4 March 23:00 plus one day gives 5 March 23:00, which matches a current
			// date of 5 March.
			var yesterday = dt + new TimeSpan(1, 0, 0, 0);

			if (yesterday.Year == now.Year && yesterday.Month == now.Month && yesterday.Day == now.Day)
			{
				return string.Format(
					CultureInfo.CurrentCulture,
					this.Context.ResourceProvider.GetString("Common.DateTimeYesterday_Srv"),
					dt.ToString("t", CultureInfo.CurrentCulture));
			}

			// The day count uses only the date parts; for example, 1 March 23:59 against 4 March
			// 00:01 gives 3.
			return string.Format(
				CultureInfo.CurrentCulture,
				this.Context.ResourceProvider.GetString("Common.DateTimeDaysAgo_Srv"),
				dt.ToString("d", CultureInfo.CurrentCulture),
				(now.Date - dt.Date).Days);
		}
	}
}
