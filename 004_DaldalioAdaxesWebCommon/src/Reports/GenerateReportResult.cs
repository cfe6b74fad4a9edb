/*
 * Holds one report run: the generated list items, the raw arguments used and an optional chart.
 * The state of the items is read live: IsReady and IsAborted query the items on each access, and
 * the logs and typed arguments are rebuilt from raw data on every call. HasRestrictedItems checks
 * whether any generated directory object has a type the given restrictor will not allow to be
 * read. It first uses the item type information and falls back to reading objectClass values in
 * batches. Stop aborts generation, and Dispose only calls Stop.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Core.ListView;
using Daldalio.Adaxes.Web.Common.Directory;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Common.Parameters;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    public sealed class GenerateReportResult : IGenerateReportResult
    {
        private Guid reportId;
        private IAdmReportArguments rawReportArguments;
        private AdmListItemsSyncHolder listItemsHolder;
        private IAdmReportChartWrapper chart;
        private IAdsiConvert adsiConvert;
        private IReportConvert reportConvert;

        public GenerateReportResult(CreateGenerateReportResultParams createParams, IAdsiConvert adsiConvert, IReportConvert reportConvert)
        {
            if (createParams == null)
                throw new ArgumentNullException(nameof(createParams));
            if (adsiConvert == null)
                throw new ArgumentNullException(nameof(adsiConvert));
            if (reportConvert == null)
                throw new ArgumentNullException(nameof(reportConvert));

            reportId = createParams.ReportId;
            rawReportArguments = createParams.ReportArguments;
            listItemsHolder = createParams.ListItemsHolder;
            chart = createParams.Chart;
            this.adsiConvert = adsiConvert;
            this.reportConvert = reportConvert;
        }

        #region IGenerateReportResult Members

        /// <summary>
        /// Reflects the current completion state of the underlying items, so it can change between
        /// reads while generation runs.
        /// </summary>
        public bool IsReady => listItemsHolder.Items.Completed;

        public bool IsAborted => listItemsHolder.Items.Aborted;

        public Guid ReportId
        {
            get { return reportId; }
        }

        public IAdmReportArguments RawReportArguments
        {
            get { return rawReportArguments; }
        }

        public ReportArguments ReportArguments
        {
            // Converts on every access with the summary filled, so each read returns a new object.
            get { return reportConvert.FromRawArguments(rawReportArguments, fillSummary: true); }
        }

        public AdmListItemsSyncHolder ListItemsHolder
        {
            get { return listItemsHolder; }
        }

        public ReportChartData GetChartData()
        {
            // A null chart means no chart was requested or enabled, and the method then returns
            // null.
            if (chart == null)
                return null;

            return chart.CalculateChartData(this);
        }

        public IList<OperationResultMessage> GetGenerationLog()
        {
            // Each call converts the current execution log again, so results taken before
            // generation finishes can be incomplete.
            return adsiConvert.CreateMessagesFromExecutionLog(listItemsHolder.Items.GenerationLog);
        }

        public IList<OperationResultMessage> GetDataRetrievalLog()
        {
            return adsiConvert.CreateMessagesFromExecutionLog(listItemsHolder.Items.DataRetrievalLog);
        }

        public bool HasRestrictedItems(IConfigurationRestrictor configurationRestrictor)
        {
            if (configurationRestrictor == null)
                throw new ArgumentNullException(nameof(configurationRestrictor));

            // An empty report has nothing to restrict and returns false straight away.
            var itemIds = listItemsHolder.Items.GetAllItemIDs(restoreItemCount: true);
            if (itemIds.Length == 0)
                return false;

            IAdmListItemTypeInfo[] itemTypes;
            // Type information is read under the holder's column values lock, the same lock that
            // guards the column fetch below.
            lock (listItemsHolder.ColumnValuesSyncRoot)
            {
                itemTypes = listItemsHolder.Items.GetItemTypes(itemIds);
            }
            var potentiallyRestricted = false; // it will be true if at least one directory item type is unknown.
            for (int i = 0; i < itemTypes.Length; i++)
            {
                var info = itemTypes[i];
                // Only directory items are checked. For them, a missing subtype sends the whole
                // report to the slower objectClass scan, while a string subtype is tested
                // directly.
                if (info.ItemType == ADM_LISTITEMTYPE_ENUM.ADM_LI_IT_DIRECTORY)
                {
                    if (info.SubType == null)
                    {
                        potentiallyRestricted = true;
                        break;
                    }

                    var objClass = info.SubType as string;
                    // A subtype that is not a string is ignored in this first pass.
                    if (objClass != null && !configurationRestrictor.IsObjectTypeReadable(objClass))
                        return true;
                }
            }

            if (potentiallyRestricted)
            {
                lock (listItemsHolder.ColumnValuesSyncRoot)
                {
                    int[] itemIdsBatch = null;
                    // Walks all item ids in chunks of at most 50. For example, 120 ids give
                    // batches of 50, 50 and 20. The buffer is reused while the batch size stays
                    // the same and reallocated only for the shorter last batch.
                    for (int from = 0; from < itemIds.Length; from += 50)
                    {
                        int count = Math.Min(50, itemIds.Length - from);
                        if (itemIdsBatch == null || itemIdsBatch.Length != count)
                            itemIdsBatch = new int[count];
                        for (int i = 0; i < count; i++)
                            itemIdsBatch[i] = itemIds[from + i];

                        // Requests only the objectClass column. Only items that come back as
                        // IAdmSearchResult2 with a non-empty ObjectType can make the method return
                        // true.
                        foreach (var item in listItemsHolder.Items.GetColumnValues(itemIdsBatch, new object[] { "objectClass" }))
                        {
                            var resultEx = item as IAdmSearchResult2;
                            if (resultEx != null)
                            {
                                var objClass = resultEx.ObjectType;
                                if (!string.IsNullOrEmpty(objClass) && !configurationRestrictor.IsObjectTypeReadable(objClass))
                                    return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        public void Stop()
        {
            // Aborts the underlying item retrieval, which is what IsAborted reports afterwards.
            listItemsHolder.Items.Abort();
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Disposing a result stops any generation still in progress.
            Stop();
        }

        #endregion
    }
}
