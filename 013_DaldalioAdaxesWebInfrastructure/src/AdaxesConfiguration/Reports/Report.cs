/*
 * Adapts an interop report object for the web layer: it exposes traced property reads, loads and
 * caches the report configuration, generates the report, resolves value references in arguments,
 * and pins or unpins the report. Every interop call follows the same wrapper: trace entry, call,
 * trace exit, or on exception trace it and throw the result of AdsiConvert.NormalizeException. The
 * configuration is loaded once through GetConfiguration and cached. Generate,
 * ResolveValueReferences, Pin with arguments, and GetReportInfo when a chart type is asked for all
 * depend on it, because converting argument DTOs to raw arguments needs it.
 */
#nullable enable
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Daldalio.Adaxes.Web.Infrastructure.ListItems;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports
{
    [ServiceRegistration(typeof(IReport))]
    public class Report : DirectoryObject<IAdmReport>, IReport
    {
        /// <summary>
        /// Receives the interop configuration together with the id read from the
        /// "adm-ReportConfigurationId" property.
        /// </summary>
        private readonly Func<IAdmReportConfiguration, Guid, IReportConfiguration> configurationCreator;
        /// <summary>
        /// Builds the result object from the report id, raw arguments, wrapped list items and
        /// optional preview chart.
        /// </summary>
        private readonly Func<CreateGenerateReportResultParams, IGenerateReportResult> generateReportResultFactory;
        private readonly IReportConvert reportConvert;

        /// <summary>
        /// Null until the first GetConfiguration call succeeds. After that it is reused for the
        /// life of this instance and never reloaded.
        /// </summary>
        private IReportConfiguration? configuration;


        public Report(IAdmTop adaptee, AdmTopAdapterContext context,
                      Func<IAdmReportConfiguration, Guid, IReportConfiguration> configurationCreator,
                      Func<CreateGenerateReportResultParams, IGenerateReportResult> generateReportResultFactory,
                      IReportConvert reportConvert)
            : base(adaptee, context)
        {
            if (configurationCreator == null)
            {
                throw new ArgumentNullException(nameof(configurationCreator));
            }
            if (generateReportResultFactory == null)
            {
                throw new ArgumentNullException(nameof(generateReportResultFactory));
            }
            if (reportConvert == null)
            {
                throw new ArgumentNullException(nameof(reportConvert));
            }
            this.configurationCreator = configurationCreator;
            this.generateReportResultFactory = generateReportResultFactory;
            this.reportConvert = reportConvert;
        }


        public string ReportId
        {
            get
            {
                try
                {
                    Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmReport.get_ReportId");
                    var id = Adaptee.ReportId;
                    Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmReport.get_ReportId");
                    return id;
                }
                catch (Exception e)
                {
                    Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmReport.get_ReportId", e);
                    throw Context.AdsiConvert.NormalizeException(e);
                }
            }
        }


        public string ReportName
        {
            get
            {
                try
                {
                    Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmReport.get_ReportName");
                    var name = Adaptee.ReportName;
                    Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmReport.get_ReportName");
                    return name;
                }
                catch (Exception e)
                {
                    Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmReport.get_ReportName", e);
                    throw Context.AdsiConvert.NormalizeException(e);
                }
            }
        }


        public bool Disabled
        {
            get
            {
                try
                {
                    Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmReport.get_Disabled");
                    var disabled = Adaptee.Disabled;
                    Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmReport.get_Disabled");
                    return disabled;
                }
                catch (Exception e)
                {
                    Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmReport.get_Disabled", e);
                    throw Context.AdsiConvert.NormalizeException(e);
                }
            }
        }


        /// <summary>
        /// If the interop call or the property read throws, the field stays null and the next call
        /// tries again.
        /// </summary>
        public IReportConfiguration GetConfiguration()
        {
            if (configuration is null)
            {
                var interop = Adaptee;
                IAdmReportConfiguration interopConfiguration;
                Guid configurationId;
                try
                {
                    Context.Logger.Trace(LogStrings.EnterMethodTemplate, "Report.GetConfiguration");
                    interopConfiguration = interop.GetConfiguration();
                    Context.Logger.Trace(LogStrings.ExitMethodTemplate, "Report.GetConfiguration");
                }
                catch (Exception e)
                {
                    Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "Report.GetConfiguration", e);
                    throw Context.AdsiConvert.NormalizeException(e);
                }
                // The configuration id comes from a directory property of the report, not from the
                // interop configuration object.
                configurationId = GetPropertyValue<Guid>("adm-ReportConfigurationId");
                configuration = configurationCreator(interopConfiguration, configurationId);
            }
            return configuration;
        }


        /// <summary>
        /// The configuration is loaded only when the ChartType flag is set. A chart type is passed
        /// on only if a chart exists and is enabled; otherwise CreateReportInfo gets null.
        /// </summary>
        public ReportInfoDto GetReportInfo(FetchReportInfoOptions fetchInfoOptions)
        {
            ADM_REPORTCHARTTYPE_ENUM? chartType = null;
            if ((fetchInfoOptions & FetchReportInfoOptions.ChartType) != 0)
            {
                var configuration = GetConfiguration();
                if (!(configuration.Chart is null) && configuration.Chart.Enabled)
                {
                    chartType = configuration.Chart.ChartType;
                }
            }

            return reportConvert.CreateReportInfo(Adaptee, chartType);
        }


        /// <summary>
        /// Steps run in a fixed order: load the configuration, convert the arguments to raw form,
        /// call the interop Generate, then hand everything to the result factory.
        /// </summary>
        public IGenerateReportResult Generate(ReportArgumentsDto arguments)
        {
            if (arguments is null)
            {
                throw new ArgumentNullException(nameof(arguments));
            }

            var configuration = GetConfiguration();
            // The same raw arguments go to the interop call and into the result parameters, so the
            // result carries exactly what was generated.
            var reportArgs = reportConvert.ToRawArguments(arguments, configuration);

            var interop = Adaptee;
            IAdmListItems interopListItems;
            try
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmReport.Generate");
                interopListItems = interop.Generate(reportArgs);
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmReport.Generate");
            }
            catch (Exception e)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmReport.Generate", e);
                throw Context.AdsiConvert.NormalizeException(e);
            }

            // This reads interop.ReportId directly rather than the traced ReportId property. The
            // value must parse as a Guid, and a parse failure here is not trace-logged or
            // normalized.
            var reportId = new Guid(interop.ReportId);
            IReportChart? previewChart = null;
            // A preview chart is attached only when the caller asks for chart data and the
            // configuration has an enabled chart; otherwise it stays null.
            if (arguments.PreloadDataForChart)
            {
                previewChart = configuration.Chart;
                if (previewChart is null || !previewChart.Enabled)
                {
                    previewChart = null;
                }
            }
            var createParams = new CreateGenerateReportResultParams(
                reportId, reportArgs, new AdmListItemsSyncHolder(interopListItems), previewChart
            );
            return generateReportResultFactory(createParams);
        }


        /// <summary>
        /// When ValueRefsAllowed is false, the same instance is returned untouched. Otherwise a new
        /// DTO comes from a round trip through raw arguments built with the report configuration.
        /// </summary>
        public ReportArgumentsDto ResolveValueReferences(ReportArgumentsDto reportArgs)
        {
            if (reportArgs is null)
            {
                throw new ArgumentNullException(nameof(reportArgs));
            }

            if (!reportArgs.ValueRefsAllowed)
            {
                return reportArgs;
            }

            var interopReportArgs = reportConvert.ToRawArguments(reportArgs, GetConfiguration());
            return reportConvert.FromRawArguments(interopReportArgs, false);
        }


        public bool IsPinned()
        {
            var interop = Adaptee;
            try
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmReportPinning.IsPinned");
                var isPinned = interop.IsPinned();
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmReportPinning.IsPinned");
                return isPinned;
            }
            catch (Exception e)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmReportPinning.IsPinned", e);
                throw Context.AdsiConvert.NormalizeException(e);
            }
        }


        /// <summary>
        /// Null arguments pin the report with no saved arguments and skip the configuration load.
        /// The display name is passed as given, and PinnedReportsOps later reads an empty one as
        /// absent.
        /// </summary>
        public void Pin(string displayName, ReportArgumentsDto? arguments)
        {
            var interop = Adaptee;

            IAdmReportArguments? admArguments = null;
            if (!(arguments is null))
            {
                // Conversion happens before the try, so its failures are neither trace-logged nor
                // normalized here.
                admArguments = reportConvert.ToRawArguments(arguments, GetConfiguration());
            }

            try
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmReportPinning.Pin");
                interop.Pin(displayName, admArguments);
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmReportPinning.Pin");
            }
            catch (Exception e)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmReportPinning.Pin", e);
                throw Context.AdsiConvert.NormalizeException(e);
            }
        }


        /// <summary>
        /// Like IsPinned, this needs no configuration, so neither call triggers the configuration
        /// load.
        /// </summary>
        public void Unpin()
        {
            var interop = Adaptee;
            try
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmReportPinning.Unpin");
                interop.Unpin();
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmReportPinning.Unpin");
            }
            catch (Exception e)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmReportPinning.Unpin", e);
                throw Context.AdsiConvert.NormalizeException(e);
            }
        }
    }
}
