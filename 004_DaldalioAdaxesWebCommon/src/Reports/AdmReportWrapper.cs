/*
 * Wraps a raw report object so the web layer can read its name and state, load its configuration,
 * generate it and pin or unpin it. Every call to the raw object follows the same pattern: cast
 * AdmTop to IAdmReport or IAdmReportPinning, trace entry and exit through Context.Logger, and on
 * failure trace the exception and rethrow it through Context.AdsiConvert.NormalizeException. The
 * configuration is fetched from the raw report once and then cached. GetReportInfo, Generate,
 * ResolveValueReferences and Pin all reuse that cache, because reportConvert needs it to turn
 * ReportArguments into raw arguments. Generate hands its raw output to the injected factory, which
 * builds the result object.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    /// <summary>
    /// Provides access to report's raw object.
    /// </summary>
    public class AdmReportWrapper : AdmTopWrapper, IAdmReportWrapper
    {
        /// <summary>
        /// Turns the raw configuration returned by the report into the wrapper that
        /// GetConfiguration caches.
        /// </summary>
        private Func<IAdmReportConfiguration, IAdmReportConfigurationWrapper> configurationCreator;
        /// <summary>
        /// Builds the IGenerateReportResult from the report id, raw arguments, list items and
        /// optional chart that Generate collects.
        /// </summary>
        private Func<CreateGenerateReportResultParams, IGenerateReportResult> generateReportResultFactory;
        private IReportConvert reportConvert;

        /// <summary>
        /// Stays null until the first GetConfiguration call. After that, every caller shares the
        /// same wrapper instance.
        /// </summary>
        private IAdmReportConfigurationWrapper configuration;

        public AdmReportWrapper(IAdmTop admTop, AdmTopWrapperContext context,
                Func<IAdmReportConfiguration, IAdmReportConfigurationWrapper> configurationCreator,
                Func<CreateGenerateReportResultParams, IGenerateReportResult> generateReportResultFactory,
                IReportConvert reportConvert)
            : base(admTop, context)
        {
            // All three collaborators are required, so the methods below can use them without null
            // checks.
            if (configurationCreator == null)
                throw new ArgumentNullException(nameof(configurationCreator));
            if (generateReportResultFactory == null)
                throw new ArgumentNullException(nameof(generateReportResultFactory));
            if (reportConvert == null)
                throw new ArgumentNullException(nameof(reportConvert));

            this.configurationCreator = configurationCreator;
            this.generateReportResultFactory = generateReportResultFactory;
            this.reportConvert = reportConvert;
        }

        #region IAdmReportWrapper Members

        /// <summary>
        /// Gets report name.
        /// </summary>
        public string ReportName
        {
            // The raw read runs inside the trace and normalize pattern, so callers only see
            // normalized exceptions and the log shows both the entry and the failure.
            get
            {
                try
                {
                    Context.Logger.Trace("Enter {0}", "IAdmReport.get_ReportName");
                    var value = ((IAdmReport)AdmTop).ReportName;
                    Context.Logger.Trace("Exit {0}", "IAdmReport.get_ReportName");
                    return value;
                }
                catch (Exception e)
                {
                    Context.Logger.Trace("Exit {0}. Exception {1}", "IAdmReport.get_ReportName", e);
                    throw Context.AdsiConvert.NormalizeException(e);
                }
            }
        }

        /// <summary>
        /// Indicates whether this report is disabled.
        /// </summary>
        public bool Disabled
        {
            // Same trace and normalize pattern as ReportName.
            get
            {
                try
                {
                    Context.Logger.Trace("Enter {0}", "IAdmReport.get_Disabled");
                    var value = ((IAdmReport)AdmTop).Disabled;
                    Context.Logger.Trace("Exit {0}", "IAdmReport.get_Disabled");
                    return value;
                }
                catch (Exception e)
                {
                    Context.Logger.Trace("Exit {0}. Exception {1}", "IAdmReport.get_Disabled", e);
                    throw Context.AdsiConvert.NormalizeException(e);
                }
            }
        }

        public IAdmReportConfigurationWrapper GetConfiguration()
        {
            // The raw GetConfiguration call and the wrap run only while the cache is empty. If the
            // raw call throws, the field stays null and the next call tries again.
            if (configuration == null)
            {
                var rawAdmReport = (IAdmReport)AdmTop;
                IAdmReportConfiguration c;
                try
                {
                    Context.Logger.Trace("Enter {0}", "AdmReportWrapper.GetConfiguration");
                    c = rawAdmReport.GetConfiguration();
                    Context.Logger.Trace("Exit {0}", "AdmReportWrapper.GetConfiguration");
                }
                catch (Exception e)
                {
                    Context.Logger.Trace("Exit {0}. Exception {1}", "AdmReportWrapper.GetConfiguration", e);
                    throw Context.AdsiConvert.NormalizeException(e);
                }
                // The wrap happens outside the try block, so an exception from
                // configurationCreator is neither traced nor normalized.
                configuration = configurationCreator(c);
            }
            return configuration;
        }

        public ReportInfo GetReportInfo(FetchReportInfoOptions fetchInfoOptions)
        {
            ADM_REPORTCHARTTYPE_ENUM? chartType = null;
            // Only the ChartType flag makes this method load the configuration. Without the flag,
            // chartType stays null and no configuration call is made.
            if ((fetchInfoOptions & FetchReportInfoOptions.ChartType) != 0)
            {
                var configuration = GetConfiguration();
                // A chart that is missing or disabled reports no chart type. For example, a report
                // whose chart exists but has Enabled set to false yields a null chartType.
                if (configuration.Chart != null && configuration.Chart.Enabled)
                    chartType = configuration.Chart.ChartType;
            }
            return reportConvert.CreateReportInfo((IAdmReport)AdmTop, chartType);
        }

        public IGenerateReportResult Generate(ReportArguments arguments)
        {
            if (arguments == null)
                throw new ArgumentNullException(nameof(arguments));

            var configuration = GetConfiguration();
            // The raw arguments are built against the cached configuration. The same raw object is
            // sent to the report and also stored in the result.
            var rawArgs = reportConvert.ToRawArguments(arguments, configuration);
            var rawReport = (IAdmReport)AdmTop;
            IAdmListItems items;
            try
            {
                Context.Logger.Trace("Enter {0}", "IAdmReport.Generate");
                items = rawReport.Generate(rawArgs);
                Context.Logger.Trace("Exit {0}", "IAdmReport.Generate");
            }
            catch (Exception e)
            {
                Context.Logger.Trace("Exit {0}. Exception {1}", "IAdmReport.Generate", e);
                throw Context.AdsiConvert.NormalizeException(e);
            }

            var reportId = new Guid(rawReport.ReportId);
            // Chart data travels with the result only when the caller asked to preload it and the
            // configuration's chart is enabled. Otherwise the result's GetChartData returns null.
            var chart = arguments.PreloadDataForChart ? configuration.Chart : null;
            if (chart != null && !chart.Enabled)
                chart = null;
            var operationResultParams = new CreateGenerateReportResultParams(reportId,
                rawArgs, new Core.ListItems.AdmListItemsSyncHolder(items), chart);
            return generateReportResultFactory(operationResultParams);
        }

        public ReportArguments ResolveValueReferences(ReportArguments reportArgs)
        {
            if (reportArgs == null)
                throw new ArgumentNullException(nameof(reportArgs));
            // When value references are not allowed, the same instance is returned unchanged and
            // no configuration is loaded.
            if (!reportArgs.ValueRefsAllowed)
                return reportArgs;

            var rawArgs = reportConvert.ToRawArguments(reportArgs, GetConfiguration());
            // Converts to the raw form and back without filling the summary, which yields a new
            // ReportArguments instance.
            return reportConvert.FromRawArguments(rawArgs, fillSummary: false);
        }

        public bool IsPinned()
        {
            var admReportPinning = (IAdmReportPinning)AdmTop;
            try
            {
                Context.Logger.Trace("Enter {0}", "IAdmReportPinning.IsPinned");
                var result = admReportPinning.IsPinned();
                Context.Logger.Trace("Exit {0}", "IAdmReportPinning.IsPinned");
                return result;
            }
            catch (Exception e)
            {
                Context.Logger.Trace("Exit {0}. Exception {1}", "IAdmReportPinning.IsPinned", e);
                throw Context.AdsiConvert.NormalizeException(e);
            }
        }

        public void Pin(string displayName, ReportArguments arguments)
        {
            var admReportPinning = (IAdmReportPinning)AdmTop;
            IAdmReportArguments rawArgs = null;
            // Null arguments pass null raw arguments to Pin and skip loading the configuration.
            if (arguments != null)
                rawArgs = reportConvert.ToRawArguments(arguments, GetConfiguration());

            try
            {
                Context.Logger.Trace("Enter {0}", "IAdmReportPinning.Pin");
                admReportPinning.Pin(displayName, rawArgs);
                Context.Logger.Trace("Exit {0}", "IAdmReportPinning.Pin");
            }
            catch (Exception e)
            {
                Context.Logger.Trace("Exit {0}. Exception {1}", "IAdmReportPinning.Pin", e);
                throw Context.AdsiConvert.NormalizeException(e);
            }
        }

        public void Unpin()
        {
            var admReportPinning = (IAdmReportPinning)AdmTop;
            try
            {
                Context.Logger.Trace("Enter {0}", "IAdmReportPinning.Unpin");
                admReportPinning.Unpin();
                Context.Logger.Trace("Exit {0}", "IAdmReportPinning.Unpin");
            }
            catch (Exception e)
            {
                Context.Logger.Trace("Exit {0}. Exception {1}", "IAdmReportPinning.Unpin", e);
                throw Context.AdsiConvert.NormalizeException(e);
            }
        }

        #endregion
    }
}
