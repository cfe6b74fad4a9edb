/*
 * Provides a string column for the scheduled-report task name in a list view, read from each
 * item's ScheduledReportListItemEntity rather than from fetched column values. Sorting compares
 * the task's display name by current culture. Grouping, whatever the mode, builds each group from
 * the task's display name and recurrence. Items without that entity or without task info give a
 * null sort value and a null group.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Utils.Localization;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Columns
{
	public class ListViewScheduledReportColumnAdapter : ListViewColumnAdapter
	{
		public const string ScheduledReportTaskColumnName = "scheduledReportTaskNameColumn";

		public ListViewScheduledReportColumnAdapter()
			: base(ScheduledReportTaskColumnName)
		{
		}

		public override ListViewColumnType ColumnType
		{
			get
			{
				return ListViewColumnType.String;
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		public override void AddRequiredFetchInfo(ListViewItemFetchInfoBuilder fetchInfoBuilder)
		{
			if (fetchInfoBuilder == null)
			{
				throw new ArgumentNullException("fetchInfoBuilder");
			}
			// Whole items are requested because both sorting and grouping read the item's entity.
			fetchInfoBuilder.SetFetchItems();
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		public override IListViewColumnGroupProvider CreateGroupProvider(string mode)
		{
			// The mode is ignored, and every call returns a new scheduled-report provider.
			return new ScheduledReportListViewColumnGroupProvider();
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1",
			Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
		public override object GetValueForSort(ListItem item, ListItemValues itemValues)
		{
			ScheduledReportListItemEntity reportScheduledTask = item.Entity as ScheduledReportListItemEntity;
			if (reportScheduledTask == null)
			{
				return null;
			}
			// The null-conditional access yields null when the entity has no task info, so such
			// items sort before named ones under CompareValues.
			return reportScheduledTask.ScheduledTaskInfo?.DisplayName;
		}

		public override int CompareValues<T>(T x, T y)
		{
			return StringComparer.CurrentCulture.Compare(x, y);
		}

		private class ScheduledReportListViewColumnGroupProvider : ListViewColumnGroupProvider
		{
			[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0",
				Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
			[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1",
				Justification = "Argument is checked via Utils.ExceptionHelper.ThrowIfNull")]
			public override ListViewGroup GetGroup(ListItem item, ListItemValues itemValues)
			{
				ScheduledReportListItemEntity reportScheduledTask = item.Entity as ScheduledReportListItemEntity;
				if (reportScheduledTask == null)
				{
					// Items that are not scheduled-report entities, or that lack task info, get no
					// group.
					return null;
				}

				ReportScheduledTaskInfo reportTaskInfo = reportScheduledTask.ScheduledTaskInfo;
				if (reportTaskInfo == null)
				{
					return null;
				}
				// The group takes the task's display name, with its Recurrence value cast to int
				// as the second argument. A null display name is passed through as is.
				return new ListViewGroup(reportTaskInfo.DisplayName, (int)reportTaskInfo.Recurrence);
			}
		}
	}
}
