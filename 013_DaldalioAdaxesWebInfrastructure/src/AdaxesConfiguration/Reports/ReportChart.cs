/*
 * Wraps a raw report chart object and turns it into the web layer's chart descriptions and chart
 * data. GetChartInfo reads the chart's settings into an info object, choosing the info shape by
 * chart type. Each CalculateChartData overload produces a ReportChartData from the chart's data,
 * the item count and a combined log. One overload reads a freshly generated report result,
 * computing values under the result's column-value lock. The other reads values an overview item
 * builder has already prepared. Both build top-records rows through the same helpers and localise
 * log section titles through the resource provider.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Directory.Schema;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.ListItems;
using Daldalio.Adaxes.Web.Infrastructure.Utils;
using Daldalio.Adaxes.Interop.Adsi.Search;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports {
    /// <summary>
    /// An adapter for IAdmReportChart interface.
    /// </summary>
    [ServiceRegistration(typeof(IReportChart))]
    public class ReportChart : IReportChart {
        #region fields
        // injected members
        private IAdmReportChart rawChart;
        /// <summary>
        /// Every injected dependency is assigned once by the constructor and checked there, so the
        /// members below can use them without null checks.
        /// </summary>
        private IAdsiConvert adsiConvert;
        private IReportConvert reportConvert;
        private IResourceProvider resourceProvider;
        private IDirectorySchema directorySchema;
        private IDirectoryPropertyValueConverter propertyValueConverter;
        #endregion fields

        #region constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportChart"/> class.
        /// </summary>
        /// <param name="rawChart">The raw chart to decorate.</param>
        /// <param name="adsiConvert">The ADSI convert service.</param>
        /// <param name="reportConvert">The report convert service.</param>
        /// <param name="resourceProvider">The resource provider.</param>
        /// <param name="directorySchema">The directory schema.</param>
        /// <param name="propertyValueConverter">The property value converter.</param>
        public ReportChart(IAdmReportChart rawChart, IAdsiConvert adsiConvert, IReportConvert reportConvert,
            IResourceProvider resourceProvider, IDirectorySchema directorySchema, IDirectoryPropertyValueConverter propertyValueConverter) {

            // Each argument is checked in turn, so the first null one found is named in the
            // exception and no field is assigned.
            if (rawChart == null) {
                throw new ArgumentNullException("rawChart");
            }
            if (adsiConvert == null) {
                throw new ArgumentNullException("adsiConvert");
            }
            if (reportConvert == null) {
                throw new ArgumentNullException("reportConvert");
            }
            if (resourceProvider == null) {
                throw new ArgumentNullException("resourceProvider");
            }
            if (directorySchema == null) {
                throw new ArgumentNullException("directorySchema");
            }
            if (propertyValueConverter == null) {
                throw new ArgumentNullException("propertyValueConverter");
            }

            this.rawChart = rawChart;
            this.adsiConvert = adsiConvert;
            this.reportConvert = reportConvert;
            this.resourceProvider = resourceProvider;
            this.directorySchema = directorySchema;
            this.propertyValueConverter = propertyValueConverter;
        }
        #endregion constructors

        #region IReportChart members
        /// <summary>
        /// Gets the chart type.
        /// </summary>
        public ADM_REPORTCHARTTYPE_ENUM ChartType {
            // Read from the raw chart on every access rather than cached, so it follows any change
            // to the underlying object.
            get { return rawChart.Type; }
        }

        /// <summary>
        /// Gets a value indicating whether this chart is enabled.
        /// </summary>
        public bool Enabled {
            get { return rawChart.Enabled; }
        }

        /// <summary>
        /// Returns the chart info.
        /// </summary>
        public ReportChartInfo GetChartInfo() {
            // Each recognised type builds its own info object. Top records also carries both
            // column descriptors and the record count. Pie and bar carry one entry per
            // configured item.
            ADM_REPORTCHARTTYPE_ENUM chartType = rawChart.Type;
            switch (chartType) {
                case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_TOPRECORDS:
                    // The cast relies on the raw chart implementing the top-records interface
                    // whenever its type says so; a mismatch raises InvalidCastException.
                    IAdmReportChartTopRecords tr = (IAdmReportChartTopRecords)rawChart;
                    // Both column descriptors pair the internal column name with a display name
                    // resolved by GetColumnDisplayName, so a custom display name overrides the
                    // schema name.
                    ReportTopRecordsColumnInfo displayTextColumn = new ReportTopRecordsColumnInfo(
                        reportConvert.ToColumnName(tr.FirstColumn.Column), GetColumnDisplayName(tr.FirstColumn));
                    ReportTopRecordsColumnInfo orderByColumn = new ReportTopRecordsColumnInfo(
                        reportConvert.ToColumnName(tr.SortByColumn.Column), GetColumnDisplayName(tr.SortByColumn));

                    return new ReportChartTopRecordsInfo(rawChart.Type, EnsureColorHasNoAlpha(rawChart.Color),
                        rawChart.DisplayTotalCount, displayTextColumn, orderByColumn, tr.NumberOfRecords);
                case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_PIE:
                case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_BAR:
                    // Array.ConvertAll keeps the configured item order, so the info entries line
                    // up one-to-one with the raw items.
                    ReportChartItemInfo[] items = Array.ConvertAll((
                        (IAdmReportChartMultiItem)rawChart).Items, FromRawChartItemConfig);
                    return new ReportChartMultiItemInfo(rawChart.Type, EnsureColorHasNoAlpha(rawChart.Color),
                        rawChart.DisplayTotalCount, items);
                case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_TOTALCOUNT:
                    return new ReportChartInfo(rawChart.Type, EnsureColorHasNoAlpha(rawChart.Color),
                        rawChart.DisplayTotalCount);
            }
            // Any unrecognised type falls back to an UNDEFINED chart with colour 0 and no total count,
            // so callers always get a non-null info object.
            return new ReportChartInfo(ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_UNDEFINED, 0, false);
        }

        /// <summary>
        /// Runs the calculation.
        /// </summary>
        public ReportChartData CalculateChartData(IGenerateReportResult generateReportResult) {
            if (generateReportResult == null) {
                throw new ArgumentNullException("generateReportResult");
            }

            // The cast requires the result to implement the internal interface; any other
            // IGenerateReportResult implementation fails here with InvalidCastException.
            IGenerateReportResultInternal generateReportResultInternal = (IGenerateReportResultInternal)generateReportResult;
            AdmListItemsSyncHolder listItemsHolder = generateReportResultInternal.ListItemsHolder;
            IAdmListItems reportItems = listItemsHolder.Items;
            // A failure recorded while the report items were generated is rethrown as is, so no
            // chart is computed from incomplete items.
            Exception itemsGenerationException = reportItems.GenerationException as Exception;
            if (itemsGenerationException != null) {
                throw itemsGenerationException;
            }

            object rawData = null;
            // The items holder is shared with other readers of the same report result, so chart
            // calculation runs under its column-value lock. The item count and log below are taken
            // after the lock is released.
            lock (listItemsHolder.ColumnValuesSyncRoot) {
                ADM_REPORTCHARTTYPE_ENUM chartType = rawChart.Type;
                switch (chartType) {
                    case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_TOPRECORDS:
                        IAdmReportChartTopRecords chartTopRecords = (IAdmReportChartTopRecords)rawChart;
                        object displayColumn = chartTopRecords.FirstColumn.Column;
                        object orderColumn = chartTopRecords.SortByColumn.Column;
                        // Besides the two chart columns, "adspath" and "objectClass" are requested
                        // because CreateTopRecordsChartItems needs them to work out a DN for each
                        // row.
                        IAdmSearchResult[] searchResults = chartTopRecords.GetRecords(reportItems,
                            new object[] { displayColumn, orderColumn, "adspath", "objectClass" });
                        rawData = CreateTopRecordsChartItems(searchResults, chartTopRecords);
                        break;
                    case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_PIE:
                    case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_BAR:
                        IAdmReportChartMultiItem chartMultiItems = (IAdmReportChartMultiItem)rawChart;
                        // Pie and bar charts pass the report's own arguments through, and the
                        // resulting value is handed on unchanged as the chart data.
                        rawData = chartMultiItems.CalculateChartItemValues(reportItems, generateReportResultInternal.RawReportArguments);
                        break;
                    case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_TOTALCOUNT:
                        // no additional data to calculate
                        break;
                    default:
                        // Only the four chart types above can produce data. Any other type fails
                        // here, unlike GetChartInfo, which returns an UNDEFINED chart.
                        throw new NotSupportedException();
                }
            }

            // The total count comes from the report items, not from the chart data, so top-records
            // charts still report the full item count rather than the number of rows shown.
            int totalItemCount = reportItems.GetCount(true);
            OperationResultMessageDto[] log = this.BuildLog(generateReportResult);
            return new ReportChartData(rawData, totalItemCount, log);
        }

        /// <summary>
        /// Runs the calculation.
        /// </summary>
        /// <param name="overviewItemBuilder">Report overview item builder to calculate values from.</param>
        public ReportChartData CalculateChartData(IReportOverviewItemBuilder overviewItemBuilder) {
            if (overviewItemBuilder == null) {
                throw new ArgumentNullException("overviewItemBuilder");
            }

            ADM_REPORTCHARTTYPE_ENUM chartType = rawChart.Type;
            // The builder has already computed the data, so there is no generation-exception check
            // and no lock here; the value is used as the chart type expects.
            object chartData = overviewItemBuilder.GetChartData();
            object rawData;
            switch (chartType) {
                case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_TOPRECORDS:
                    IAdmReportChartTopRecords tr = (IAdmReportChartTopRecords)rawChart;
                    // For top-records charts the prepared data must be an IAdmSearchResult array,
                    // or the cast throws InvalidCastException.
                    IAdmSearchResult[] searchResults = (IAdmSearchResult[])chartData;
                    rawData = CreateTopRecordsChartItems(searchResults, tr);
                    break;
                case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_PIE:
                case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_BAR:
                    rawData = chartData;
                    break;
                case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_TOTALCOUNT:
                    // no additional data to calculate
                    rawData = chartData;
                    break;
                default:
                    // As in the other overload, types other than the four above are rejected.
                    throw new NotSupportedException();
            }

            OperationResultMessageDto[] log = BuildLog(overviewItemBuilder);
            // The item count comes from the builder rather than from live report items.
            return new ReportChartData(rawData, overviewItemBuilder.ReportItemCount, log);
        }
        #endregion IReportChart members

        #region private methods
        private string GetColumnDisplayName(IAdmReportTopRecordsChartColumnInfo columnInfo) {
            // Resolution order is the chart column's custom display name first, then a custom
            // report column's own display name, then the schema display name of the property.
            if (!String.IsNullOrEmpty(columnInfo.CustomDisplayName)) {
                return columnInfo.CustomDisplayName;
            }

            // rely on the implicit assumption that chart's columns are the same as the report's ones
            object column = columnInfo.Column;

            IAdmReportCustomColumn customColumn = column as IAdmReportCustomColumn;
            if (customColumn != null) {
                return customColumn.DisplayName;
            }

            // default values
            // Columns reaching this point must be strings, or the cast throws.
            return directorySchema.GetPropertyDisplayName((string)column, null);
        }

        /// <summary>
        /// -1 is passed through untouched; otherwise it would be rewritten like any other colour
        /// with alpha 255, becoming 16777215.
        /// </summary>
        private int EnsureColorHasNoAlpha(int sourceColor) {
            const int nAColor = -1;
            if (sourceColor == nAColor) {
                return sourceColor;
            }

            Color sourceArgbColor = Color.FromArgb(sourceColor);
            // Example: 0xFF336699, the negative int -13408615, has A = 255, R = 0x33, G = 0x66, B
            // = 0x99. It comes back as 0x00336699, or 3368601. Colours whose alpha is already 0
            // are returned unchanged.
            if (sourceArgbColor.A > 0) {
                // convert colors with set alpha channel to RGB
                return Color.FromArgb(0, sourceArgbColor.R, sourceArgbColor.G, sourceArgbColor.B).ToArgb();
            }
            return sourceColor;
        }

        /// <summary>
        /// Builds one pie or bar item. The linked report and its arguments are attached only when a
        /// linked report exists and is not disabled; otherwise both stay null.
        /// </summary>
        private ReportChartItemInfo FromRawChartItemConfig(IAdmReportChartItem admItem) {
            ReportInfoDto linkedReportInfo = null;
            ReportArgumentsDto reportArguments = null;
            try {
                IAdmReport linkedReport = admItem.LinkedReport;
                if (linkedReport != null && !linkedReport.Disabled) {
                    linkedReportInfo = reportConvert.CreateReportInfo(linkedReport, null);
                    IAdmReportArguments linkedReportRawArguments = admItem.LinkedReportArguments;
                    if (linkedReportRawArguments != null) {
                        reportArguments = reportConvert.FromRawArguments(
                            linkedReportRawArguments, true);
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException) {
                // IGNORE
            }

            return new ReportChartItemInfo(admItem.Label, admItem.Tooltip, EnsureColorHasNoAlpha(admItem.Color),
                linkedReportInfo, reportArguments);
        }

        private ReportTopRecordsItem[] CreateTopRecordsChartItems(IAdmSearchResult[] searchResults,
            IAdmReportChartTopRecords chart) {
            
            // One output row per search result, in the same order; an empty result array gives an
            // empty row array.
            ReportTopRecordsItem[] result = new ReportTopRecordsItem[searchResults.Length];
            for (int i = 0; i < searchResults.Length; i++) {
                IAdmSearchResult item = searchResults[i];
                // try to acquire DN
                string dn = null;
                string adsPath = item.AdsPath;
                // The DN stays null when there is no path, when the object is an approval request,
                // or when the path is not a DN path. Only the display column gets a DN; the
                // sort column never does.
                if (!String.IsNullOrEmpty(adsPath)) {
                    // A missing objectClass does not match the approval-request class, so such
                    // items still go on to have their path parsed.
                    string itemClass = item.GetPropertyValue<string>("objectClass");
                    if (!StringComparer.OrdinalIgnoreCase.Equals(itemClass, "adm-ApprovalRequest")) {
                        // Valid for all except ApprovalRequest -- it's the only non-directory class.
                        AdsPath adsPathParser = new AdsPath(adsPath);
                        // Paths of other types leave the DN null, so the display value is shown
                        // without a DN.
                        if (adsPathParser.PathType == AdsPathType.DN) {
                            dn = adsPathParser.DN;
                        }
                    }
                }

                ReportTopRecordsColumnValue firstColumn = new ReportTopRecordsColumnValue(
                    GetColumnValue(item, chart.FirstColumn.Column), dn);
                ReportTopRecordsColumnValue orderByColumn = new ReportTopRecordsColumnValue(
                    GetColumnValue(item, chart.SortByColumn.Column), null);

                result[i] = new ReportTopRecordsItem(firstColumn, orderByColumn);
            }
            return result;
        }

        private object GetColumnValue(IAdmSearchResult searchResult, object column) {
            string columnName = reportConvert.ToColumnName(column);
            // The column is looked up by its converted name, the same name used in the column
            // descriptors of GetChartInfo.
            object rawValue = searchResult.GetPropertyValue<object>(columnName);
            // Missing values stay null and are not passed to the converter; present values are
            // converted to their DTO form by column name.
            if (rawValue != null) {
                rawValue = propertyValueConverter.ToDto(columnName, rawValue);
            }
            return rawValue;
        }

        private OperationResultMessageDto[] BuildLog(IGenerateReportResult generateReportResult) {
            IList<OperationResultMessageDto> chartLog = null;
            ADM_REPORTCHARTTYPE_ENUM chartType = rawChart.Type;
            // Only pie, bar and top records charts add the chart's own execution log. Total
            // count charts get only the generation and data-retrieval sections.
            switch (chartType) {
                case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_PIE:
                case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_BAR:
                case ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_TOPRECORDS:
                    IAdmExecutionLogEntryCollection chartRawLog = rawChart.Log;
                    // An empty chart log is skipped before conversion, and the later check also
                    // drops it if conversion yields no messages.
                    if (chartRawLog.Count > 0) {
                        chartLog = adsiConvert.CreateMessagesFromExecutionLog(chartRawLog);
                    }
                    break;
            }
            // The report result adds its own generation and data-retrieval sections.
            ReportLogBuilder log = new ReportLogBuilder();
            // The result's own sections go in first, so the chart section, when present, always
            // comes last.
            generateReportResult.BuildLog(log);
            if (chartLog != null && chartLog.Count > 0) {
                log.AddMessage(resourceProvider.GetString(StringKeys.ReportChartLog), chartLog);
            }
            return log.GetResult();
        }

        private OperationResultMessageDto[] BuildLog(IReportOverviewItemBuilder overviewItemBuilder) {
            // The builder supplies all three logs already converted, and the three-list overload
            // combines them.
            return this.BuildLog(overviewItemBuilder.GetGenerationLog(), overviewItemBuilder.GetDataRetrievalLog(),
                overviewItemBuilder.GetChartLog());
        }

        private OperationResultMessageDto[] BuildLog(IList<OperationResultMessageDto> generationLog, IList<OperationResultMessageDto> dataRetrievalLog, IList<OperationResultMessageDto> chartLog) {
            // Sections are added in a fixed order: generation, data retrieval, then chart. Each
            // null or empty list is left out, so an empty result means none of the three had
            // messages.
            ReportLogBuilder log = new ReportLogBuilder();
            if (generationLog != null && generationLog.Count > 0) {
                log.AddMessage(resourceProvider.GetString(StringKeys.ReportGenerationLog), generationLog);
            }
            if (dataRetrievalLog != null && dataRetrievalLog.Count > 0) {
                log.AddMessage(resourceProvider.GetString(StringKeys.ReportDataRetrievalLog), dataRetrievalLog);
            }
            if (chartLog != null && chartLog.Count > 0) {
                log.AddMessage(resourceProvider.GetString(StringKeys.ReportChartLog), chartLog);
            }
            return log.GetResult();
        }
        #endregion private methods
    }
}
