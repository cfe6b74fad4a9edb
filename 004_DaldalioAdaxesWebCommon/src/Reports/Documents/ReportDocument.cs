/*
 * Builds a report output file from a raw report document object. Init must run first: it writes
 * the format options and, when given, the column, sort and grouping settings onto the raw
 * document, which GenerateDocumentAsync then uses. Generation copies the selected list items under
 * the holder's lock and calls CreateDocument outside it. It then saves the resulting blob to blob
 * storage and returns a result whose ExtraInfo carries the blob id. Failures during creation or
 * saving come back as a failed OperationResult instead of an exception.
 */
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Core.ListView;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Def = Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Reports.Documents
{
    public class ReportDocument : IReportDocument
    {
        /// <summary>
        /// ExtraInfo key under which a successful result carries the id returned by
        /// IBlobStorage.SaveBlob.
        /// </summary>
        public const string BlobIdKey = "blobId";

        private Def.IAdmReportDocument rawDocument;
        private string customTitle;
        /// <summary>
        /// Null when the params were built with the document-only constructor;
        /// GenerateDocumentAsync then passes no report or arguments to CreateDocument.
        /// </summary>
        private IAdmReportWrapper report;
        private ReportArguments reportArguments;

        private IAdsiConvert adsiConvert;
        private ILogger logger;
        private IBlobStorage blobStorage;
        private IReportConvert reportConvert;

        public ReportDocument(
            CreateReportDocumentParams createParams,
            IAdsiConvert adsiConvert,
            ILogger logger,
            IBlobStorage blobStorage,
            IReportConvert reportConvert)
        {
            if (createParams == null)
            {
                throw new ArgumentNullException("createParams");
            }
            if (adsiConvert == null)
            {
                throw new ArgumentNullException("adsiConvert");
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            if (blobStorage == null)
            {
                throw new ArgumentNullException("blobStorage");
            }
            if (reportConvert == null)
            {
                throw new ArgumentNullException("reportConvert");
            }

            this.rawDocument = createParams.RawDocument;
            this.customTitle = createParams.CustomTitle;
            this.report = createParams.Report;
            this.reportArguments = createParams.ReportArguments;

            this.adsiConvert = adsiConvert;
            this.logger = logger;
            this.blobStorage = blobStorage;
            this.reportConvert = reportConvert;
        }

        /// <summary>
        /// Each case casts both the raw document and the options to the types of that format, so
        /// options whose DocumentType disagrees with the raw document's interfaces throw
        /// InvalidCastException. Types outside the five cases set no format options.
        /// </summary>
        public void Init(ReportDocumentInitInfo initInfo)
        {
            if (initInfo == null)
            {
                throw new ArgumentNullException("initInfo");
            }

            switch (initInfo.DocumentOptions.DocumentType)
            {
                case Def.ADM_REPORTDOCUMENTTYPE_ENUM.ADM_RES_PDF:
                    InitDocumentOptions(
                        (Def.IAdmReportDocumentExtended)rawDocument,
                        (PdfReportDocumentOptions)initInfo.DocumentOptions);
                    break;
                case Def.ADM_REPORTDOCUMENTTYPE_ENUM.ADM_RES_CSV:
                    InitDocumentOptions(
                        (Def.IAdmReportDocumentCSV)rawDocument,
                        (CsvReportDocumentOptions)initInfo.DocumentOptions);
                    break;
                // HTML adds nothing to the shared switches, so the shared helper is called
                // directly.
                case Def.ADM_REPORTDOCUMENTTYPE_ENUM.ADM_RES_HTML:
                    InitExtendedDocumentOptions(
                        (Def.IAdmReportDocumentExtended)rawDocument,
                        (HtmlReportDocumentOptions)initInfo.DocumentOptions);
                    break;
                case Def.ADM_REPORTDOCUMENTTYPE_ENUM.ADM_RES_XLSX:
                    InitDocumentOptions(
                        (Def.IAdmReportDocumentXLSX)rawDocument,
                        (XlsxReportDocumentOptions)initInfo.DocumentOptions);
                    break;
                case Def.ADM_REPORTDOCUMENTTYPE_ENUM.ADM_RES_RTF:
                    InitDocumentOptions(
                        (Def.IAdmReportDocumentExtended)rawDocument,
                        (RtfReportDocumentOptions)initInfo.DocumentOptions);
                    break;
            }

            // A null Columns leaves the document's column settings as they were; otherwise custom
            // settings are switched on and the columns are replaced.
            if (initInfo.Columns != null)
            {
                rawDocument.UseCustomColumnSettings = true;
                var columns = rawDocument.Columns;
                // Every custom column definition in the dictionary is converted, while only the
                // visible columns are put into the column list.
                columns.CustomColumns = Array.ConvertAll(
                    initInfo.Columns.CustomColumns.Values.ToArray(), source => (IAdmReportCustomColumn)source.GetRawColumn());
                columns.Columns = initInfo.Columns.ConvertToRawColumns(initInfo.Columns.VisibleColumns);
                // Sorting and grouping are only switched on here, never off, so when SortBy or
                // GroupBy is null the document keeps whatever setting it had before.
                if (initInfo.Columns.SortBy != null)
                {
                    columns.EnableSorting = true;
                    // Only Desc gives descending order; any other direction sorts ascending.
                    columns.SortDescending = initInfo.Columns.SortBy.Direction == ListViewSortDirection.Desc;
                    columns.SortBy = initInfo.Columns.ConvertToRawColumn(initInfo.Columns.SortBy.Column);
                }
                if (initInfo.Columns.GroupBy != null)
                {
                    columns.EnableGrouping = true;
                    columns.GroupBy = initInfo.Columns.ConvertToRawColumn(initInfo.Columns.GroupBy.Column);
                }
            }
        }

        /// <summary>
        /// The returned task is already completed, because all the work runs on the calling thread
        /// before it returns. Errors raised before GenerateReportCore, such as argument conversion
        /// or item copying, are thrown, whereas failures in document creation and saving are
        /// reported in the result.
        /// </summary>
        public Task<OperationResult> GenerateDocumentAsync(IAdmListItemsWrapper listItems, int[] itemIds)
        {
            if (listItems == null)
            {
                throw new ArgumentNullException("listItems");
            }

            IAdmReport rawReport = null;
            IAdmReportArguments rawReportArguments = null;
            // The report and its arguments are resolved only when the params carried a report; the
            // arguments are converted using that report's configuration.
            if (report != null)
            {
                rawReport = (IAdmReport)report.GetWrappedObject();
                rawReportArguments = reportConvert.ToRawArguments(reportArguments, report.GetConfiguration());
            }
            AdmListItemsSyncHolder holder = listItems.GetRawValue();
            IAdmListItems copyOfRawItems;
            // The items are copied while holding ColumnValuesSyncRoot, so other code taking the
            // same lock cannot change column values mid-copy. CreateDocument then works on the
            // copy after the lock is released, so a long build does not block that code.
            lock (holder.ColumnValuesSyncRoot)
            {
                if (itemIds != null)
                {
                    copyOfRawItems = holder.Items.Copy(itemIds);
                }
                else
                {
                    copyOfRawItems = holder.Items.Copy(null);
                }
            }
            
            return Task.FromResult(GenerateReportCore(copyOfRawItems, rawReport, rawReportArguments));
        }

        public Def.IAdmReportDocument GetRawDocument()
        {
            return rawDocument;
        }

        /// <summary>
        /// CSV has no content switches; only the separators and the line break are set.
        /// </summary>
        private static void InitDocumentOptions(
            Def.IAdmReportDocumentCSV rawDocument,
            CsvReportDocumentOptions options)
        {
            rawDocument.ColumnSeparator = options.ColumnSeparator;
            rawDocument.MultiValueSeparator = options.MultiValueSeparator;
            rawDocument.LineBreak = options.LineBreak;
        }

        private static void InitDocumentOptions(
            Def.IAdmReportDocumentXLSX rawDocument,
            XlsxReportDocumentOptions options)
        {
            InitExtendedDocumentOptions(rawDocument, options);

            rawDocument.CollapseScopeAndParameters = options.CollapseScopeAndParameters;
        }

        /// <summary>
        /// After the shared switches, the document is cast to the page-layout interface to set
        /// orientation, so the raw PDF document must implement it; the RTF overload below does the
        /// same.
        /// </summary>
        private static void InitDocumentOptions(
            Def.IAdmReportDocumentExtended rawDocument,
            PdfReportDocumentOptions options)
        {
            InitExtendedDocumentOptions(rawDocument, options);

            ((Def.IAdmReportDocumentPageLayout)rawDocument).Orientation = options.Orientation;
        }

        private static void InitDocumentOptions(
            Def.IAdmReportDocumentExtended rawDocument,
            RtfReportDocumentOptions options)
        {
            InitExtendedDocumentOptions(rawDocument, options);

            ((Def.IAdmReportDocumentPageLayout)rawDocument).Orientation = options.Orientation;
        }

        /// <summary>
        /// Builds the content mask from the six Include flags. For example, with only IncludeChart
        /// and IncludeTable true, content becomes ADM_RDC_CHART | ADM_RDC_TABLE. With all six false
        /// it stays 0, which replaces any content the document had.
        /// </summary>
        private static void InitExtendedDocumentOptions(
            Def.IAdmReportDocumentExtended rawDocument,
            ExtendedReportDocumentOptions options)
        {
            Def.ADM_REPORTDOCUMENTCONTENT_ENUM content = 0;
            if (options.IncludeChart)
            {
                content |= Def.ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_RDC_CHART;
            }
            if (options.IncludeScopeAndParameters)
            {
                content |= Def.ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_RDC_SCOPE_AND_PARAMETERS;
            }
            if (options.IncludeTable)
            {
                content |= Def.ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_RDC_TABLE;
            }
            if (options.IncludeTotalCount)
            {
                content |= Def.ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_RDC_TOTAL_COUNT;
            }
            if (options.IncludeReportDescription)
            {
                content |= Def.ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_RDC_REPORT_DESCRIPTION;
            }
            if (options.IncludeGenerationDate)
            {
                content |= Def.ADM_REPORTDOCUMENTCONTENT_ENUM.ADM_RDC_GENERATION_DATE;
            }

            rawDocument.Content = content;
            rawDocument.EnableObjectLinks = options.EnableObjectLinks;
            rawDocument.MultipleTables = options.MultipleTables;
        }

        /// <summary>
        /// The Enter and Exit trace lines wrap the CreateDocument call, and the success result
        /// carries the document's log messages. Any exception in the try block, including one from
        /// SaveBlob, is normalized by adsiConvert into a failed result instead of being thrown.
        /// </summary>
        private OperationResult GenerateReportCore(IAdmListItems rawListItems, IAdmReport rawReport, IAdmReportArguments rawReportArguments)
        {
            logger.Trace("Enter {0}", "IAdmReportDocument.CreateDocument");
            try
            {
                var blob = rawDocument.CreateDocument(rawReport, rawReportArguments, rawListItems, customTitle);
                logger.Trace("Exit {0}", "IAdmReportDocument.CreateDocument");

                var result = new OperationResult(
                    OperationResultType.Success, 
                    null, 
                    GetLog(), 
                    null);

                // The blob is stored only after creation succeeded; the result itself holds no
                // blob data, only this id.
                string blobId = blobStorage.SaveBlob(blob);
                result.ExtraInfo.Add(BlobIdKey, blobId);

                return result;
            }
            catch (Exception e)
            {
                logger.Trace("Exit {0}. Exception {1}", 
                    "IAdmReportDocument.CreateDocument",
                    e);

                return new OperationResult(adsiConvert.NormalizeException(e));
            }
        }

        /// <summary>
        /// Returns null when the raw document has no log, so the success result then has no
        /// messages.
        /// </summary>
        private IList<OperationResultMessage> GetLog()
        {
            var log = rawDocument.Log;
            if (log == null)
            {
                return null;
            }

            return adsiConvert.CreateMessagesFromExecutionLog(log);
        }
    }
}
