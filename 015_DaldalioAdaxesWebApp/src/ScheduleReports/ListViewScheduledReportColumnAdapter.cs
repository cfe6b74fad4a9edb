/*
 * Defines the complex list view column that shows each scheduled report's task. The scheduled
 * reports column adapter factory creates it when the column name matches the constant below. The
 * column asks the fetch builder for items, sorts by the task display name with current-culture
 * comparison, and groups rows by task through a nested group provider. Sorting and grouping both
 * read the ScheduledReportListItemEntity built by the entity factory. Both yield null for a row
 * that has no such entity or has no parsed task info.
 */
using System;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.ScheduleReports
{
  [ServiceRegistration]
  public class ListViewScheduledReportColumnAdapter : ListViewColumnAdapter
  {
    public const string ScheduledReportTaskColumnName = "scheduledReportTaskNameColumn";

    public ListViewScheduledReportColumnAdapter(ListViewColumnAdapterContext context)
      : base(ScheduledReportTaskColumnName, context)
    {
    }

    public override ListViewColumnType ColumnType
    {
      get { return ListViewColumnType.Complex; }
    }

    public override void AddRequiredFetchInfo(ListViewItemFetchInfoBuilder fetchInfoBuilder, AddRequiredFetchInfoPurpose purpose)
    {
      if (fetchInfoBuilder == null)
      {
        throw new ArgumentNullException("fetchInfoBuilder");
      }

      // Sorting and grouping read item.Entity rather than single property values, so this column
      // requests items.
      fetchInfoBuilder.SetFetchItems();
    }

    /// <summary>
    /// The mode argument is ignored, and every call returns a new group provider.
    /// </summary>
    public override IListViewColumnGroupProvider CreateGroupProvider(string mode)
    {
      return new ScheduledReportListViewColumnGroupProvider();
    }

    public override object GetValueForSort(ListItem item, IListItemValues itemValues)
    {
      if (item == null)
      {
        throw new ArgumentNullException("item");
      }

      // Items of any other entity type give a null sort key. Their ScheduledTaskInfo may also be
      // null, because the entity factory leaves it unset when the source string is empty; in that
      // case the sort key is null as well.
      var entity = item.Entity as ScheduledReportListItemEntity;

      return entity?.ScheduledTaskInfo?.DisplayName;
    }

    public override int CompareValues<T>(T x, T y)
    {
      // Sort keys here are display name strings or null. The object overload of the
      // current-culture comparer orders null before any string.
      return StringComparer.CurrentCulture.Compare(x, y);
    }

    #region Nested Classes

    private class ScheduledReportListViewColumnGroupProvider : ListViewColumnGroupProvider
    {
      public override ListViewGroup GetGroup(ListItem item, IListItemValues itemValues)
      {
        // Unlike GetValueForSort, this method has no null check on item, so a null item throws
        // NullReferenceException here.
        var entity = item.Entity as ScheduledReportListItemEntity;
        if (entity == null)
        {
          return null;
        }

        var taskInfo = entity.ScheduledTaskInfo;
        if (taskInfo == null)
        {
          return null;
        }

        // The group pairs the task display name with the recurrence value cast to int.
        return new ListViewGroup(taskInfo.DisplayName, (int)taskInfo.Recurrence);
      }
    }

    #endregion
  }
}
