/*
 * Wraps one report run whose items live in an AdmListItemsSyncHolder, and exposes its progress,
 * chart data, execution log and cancellation. Each call that reaches the remote items turns
 * RemoteObjectUnavailableException into RemoteObjectDetachedException, so callers see a single
 * detached error type. Item types and the objectClass column are always read while holding the
 * holder's ColumnValuesSyncRoot lock. HasRestrictedItems and RemoveUnreadableItemIds use the host
 * application settings to drop items whose object class the user may not read. GetChartData
 * combines them with BuildLog, and Dispose aborts the run through Stop.
 */
using Daldalio.Adaxes.Adsi.ListItems;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.ListItems;
using Daldalio.Adaxes.Web.Infrastructure.Utils;
using System;
using System.Collections.Generic;
using IAdmReportArguments = Daldalio.Adaxes.Interop.Adsi.Reports.IAdmReportArguments;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports;

[ServiceRegistration(typeof(IGenerateReportResult))]
public sealed class GenerateReportResult : IGenerateReportResult, IGenerateReportResultInternal, IDisposable
{
    private readonly Guid reportId;
    private readonly IAdmReportArguments rawReportArguments;
    private readonly AdmListItemsSyncHolder listItemsHolder;
    private readonly IReportChart chart;
    private readonly IAdsiConvert adsiConvert;
    private readonly IReportConvert reportConvert;
    private readonly IHostAppOperationsSettings hostAppSettings;
    private readonly IResourceProvider resourceProvider;
    private readonly ListItemsViaHolderCreator listItemsCreator;

    public GenerateReportResult(CreateGenerateReportResultParams createParams, IAdsiConvert adsiConvert,
        IReportConvert reportConvert, IHostAppOperationsSettings hostAppSettings, IResourceProvider resourceProvider,
        ListItemsViaHolderCreator listItemsCreator)
    {
        this.reportId = createParams.ReportId;
        this.rawReportArguments = createParams.ReportArguments;
        this.listItemsHolder = createParams.ListItemsHolder;
        this.chart = createParams.Chart;
        this.adsiConvert = adsiConvert;
        this.reportConvert = reportConvert;
        this.hostAppSettings = hostAppSettings;
        this.resourceProvider = resourceProvider;
        this.listItemsCreator = listItemsCreator;
    }

    /// <summary>
    /// True once the remote item list reports that it has completed; the value is read live on
    /// every access.
    /// </summary>
    public bool IsReady
    {
        get
        {
            try
            {
                return listItemsHolder.Items.Completed;
            }
            catch (RemoteObjectUnavailableException ex)
            {
                throw new RemoteObjectDetachedException(ex.Message);
            }
        }
    }

    /// <summary>
    /// Read live from the remote item list, so it becomes true after Stop or after any other abort
    /// of the run.
    /// </summary>
    public bool IsAborted
    {
        get
        {
            try
            {
                return listItemsHolder.Items.Aborted;
            }
            catch (RemoteObjectUnavailableException ex)
            {
                throw new RemoteObjectDetachedException(ex.Message);
            }
        }
    }

    public Guid ReportId => reportId;

    public IAdmReportArguments RawReportArguments => rawReportArguments;

    /// <summary>
    /// Without a chart, the result is the count of readable items plus the log. With a chart, the
    /// work goes to the chart, which is given this object so it can use the internal members such
    /// as ListItemsHolder and HasRestrictedItems.
    /// </summary>
    public ReportChartData GetChartData()
    {
        try
        {
            if (chart == null)
            {
                int[] itemIds = listItemsHolder.Items.GetAllItemIDs(true);
                // The filter runs only when at least one restricted item is found, so in the
                // common case the original array and its length are used as they are.
                if (HasRestrictedItems(itemIds))
                {
                    itemIds = RemoveUnreadableItemIds(itemIds);
                }
                var builder = new ReportLogBuilder();
                BuildLog(builder);
                // No chart series is passed here, only the item count after filtering and the
                // assembled log.
                return new ReportChartData(null, itemIds.Length, builder.GetResult());
            }
            else
            {
                return chart.CalculateChartData(this);
            }
        }
        catch (RemoteObjectUnavailableException ex)
        {
            throw new RemoteObjectDetachedException(ex.Message);
        }
    }

    /// <summary>
    /// Each call builds a new list-items view over the same holder through the creator delegate.
    /// </summary>
    public IListItems GetListItems()
    {
        return listItemsCreator(listItemsHolder, null);
    }

    /// <summary>
    /// Generation messages are added one by one at the top level. Data-retrieval messages are
    /// grouped under the localized "Common.Columns" heading, and that group is added only when it
    /// has at least one message.
    /// </summary>
    public void BuildLog(ReportLogBuilder builder)
    {
        ExceptionHelper.ThrowIfNull(builder, nameof(builder));

        try
        {
            foreach (var message in GetGenerationLog())
            {
                builder.AddMessage(message);
            }

            var messages = GetDataRetrievalLog();
            if (messages.Count > 0)
            {
                builder.AddMessage(resourceProvider.GetString("Common.Columns"), messages);
            }
        }
        catch (RemoteObjectUnavailableException ex)
        {
            throw new RemoteObjectDetachedException(ex.Message);
        }
    }

    /// <summary>
    /// Aborts the remote generation; IsAborted reflects the result afterwards.
    /// </summary>
    public void Stop()
    {
        try
        {
            listItemsHolder.Items.Abort();
        }
        catch (RemoteObjectUnavailableException ex)
        {
            throw new RemoteObjectDetachedException(ex.Message);
        }
    }

    /// <summary>
    /// Converted again from the raw arguments on every access, because the result is not cached.
    /// </summary>
    public ReportArgumentsDto ReportArguments => reportConvert.FromRawArguments(rawReportArguments, true);

    public AdmListItemsSyncHolder ListItemsHolder => listItemsHolder;

    /// <summary>
    /// Works in two phases. First it reads item types: non-AD-object items are ignored, and an AD
    /// object whose subtype gives a class the settings cannot read returns true at once. An AD
    /// object with a null subtype has no known class, so the loop stops and every item's
    /// objectClass column is fetched instead. Because of the break, items after that one are
    /// checked only in the second phase.
    /// </summary>
    public bool HasRestrictedItems(int[] itemIds)
    {
        try
        {
            // An empty list can hold no restricted items, so no remote call is made.
            if (itemIds.Length == 0)
            {
                return false;
            }

            Interop.Adsi.ListItems.IAdmListItemTypeInfo[] itemTypes;
            lock (listItemsHolder.ColumnValuesSyncRoot)
            {
                itemTypes = listItemsHolder.Items.GetItemTypes(itemIds);
            }
            bool checkObjectClass = false;

            for (int i = 0; i < itemTypes.Length; i++)
            {
                var itemType = itemTypes[i];
                if (itemType.ItemType == Interop.Adsi.ListItems.ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_ADOBJECT)
                {
                    if (itemType.SubType == null)
                    {
                        checkObjectClass = true;
                        break;
                    }

                    if (itemType.SubType is ListItemADObjectSubTypeInfo adObjectInfo &&
                        !hostAppSettings.IsObjectTypeReadable(adObjectInfo.ObjectClass))
                    {
                        return true;
                    }
                }
            }

            if (checkObjectClass)
            {
                lock (listItemsHolder.ColumnValuesSyncRoot)
                {
                    int[] smallBatchIds = null;
                    // With 120 IDs, the batches hold 50, 50 and 20 IDs. The buffer is reused for
                    // the two batches of 50 and reallocated for the last 20, because
                    // GetColumnValues receives the whole array and must not see stale IDs.
                    const int batchSize = 50;
                    for (int currentPos = 0; currentPos < itemIds.Length; currentPos += batchSize)
                    {
                        int currentBatchSize = Math.Min(batchSize, itemIds.Length - currentPos);
                        if (smallBatchIds == null || smallBatchIds.Length != currentBatchSize)
                        {
                            smallBatchIds = new int[currentBatchSize];
                        }
                        for (int i = 0; i < currentBatchSize; i++)
                        {
                            smallBatchIds[i] = itemIds[currentPos + i];
                        }

                        foreach (var searchResult in listItemsHolder.Items.GetColumnValues(smallBatchIds,
                            new object[] { "objectClass" }))
                        {
                            if (searchResult != null)
                            {
                                string objectClass = searchResult.ObjectType;
                                // A null or empty object class is treated as readable here.
                                if (!string.IsNullOrEmpty(objectClass) && !hostAppSettings.IsObjectTypeReadable(objectClass))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }
        catch (RemoteObjectUnavailableException ex)
        {
            throw new RemoteObjectDetachedException(ex.Message);
        }
    }

    /// <summary>
    /// Fetches objectClass for all IDs in one call and assumes the results line up with itemIds by
    /// index. A null result, or one without objectClass, is kept. Example: IDs [1,2,3] with a
    /// readable class, an unreadable class and a null result give [1,3].
    /// </summary>
    public int[] RemoveUnreadableItemIds(int[] itemIds)
    {
        try
        {
            if (itemIds.Length == 0)
            {
                // The same array instance comes back for empty input; otherwise a new array is
                // returned.
                return itemIds;
            }

            var readableItemIds = new List<int>(itemIds.Length);
            Interop.Adsi.Search.IAdmSearchResult[] columnValues;
            lock (listItemsHolder.ColumnValuesSyncRoot)
            {
                columnValues = listItemsHolder.Items.GetColumnValues(itemIds,
                    new object[] { "objectClass" });
            }

            for (int i = 0; i < columnValues.Length; i++)
            {
                if (columnValues[i] != null && columnValues[i].ContainsProperty("objectClass"))
                {
                    string objectClass = columnValues[i].ObjectType;

                    if (!hostAppSettings.IsObjectTypeReadable(objectClass))
                    {
                        continue;
                    }
                }

                readableItemIds.Add(itemIds[i]);
            }

            return readableItemIds.ToArray();
        }
        catch (RemoteObjectUnavailableException ex)
        {
            throw new RemoteObjectDetachedException(ex.Message);
        }
    }

    /// <summary>
    /// Disposing aborts the run, and a detached remote object surfaces here as
    /// RemoteObjectDetachedException.
    /// </summary>
    public void Dispose()
    {
        Stop();
    }

    private IList<Models.OperationExecution.OperationResultMessageDto> GetGenerationLog()
    {
        return adsiConvert.CreateMessagesFromExecutionLog(listItemsHolder.Items.GenerationLog);
    }

    private IList<Models.OperationExecution.OperationResultMessageDto> GetDataRetrievalLog()
    {
        return adsiConvert.CreateMessagesFromExecutionLog(listItemsHolder.Items.DataRetrievalLog);
    }
}
