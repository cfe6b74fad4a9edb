/*
 * Adapts an ADSI report-overview item builder to the web-layer builder interface. State, item
 * count, Build and Cancel pass straight through to the adaptee. Each log getter turns the matching
 * adaptee execution log into message DTOs through the context's converter. The chart is wrapped by
 * the injected factory on first read and then reused, and failures from GetChartData are
 * normalized before being rethrown.
 */
namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports
{
    using System;
    using System.Collections.Generic;

    using Daldalio.Adaxes.Interop.Adsi.Reports;
    using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;
    using Daldalio.Adaxes.Models.OperationExecution;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
    using Daldalio.Adaxes.Web.Core.Utils.DI;
    using Daldalio.Adaxes.Web.Infrastructure.Common;

    /// <summary>
    /// Wraps <see cref="IAdmReportOverviewItemBuilder"/>.
    /// </summary>
    [ServiceRegistration(typeof(IReportOverviewItemBuilder))]
    public class ReportOverviewItemBuilder : BaseAdsiAdapter<IAdmReportOverviewItemBuilder>, IReportOverviewItemBuilder
    {
        /// <summary>
        /// Turns the adaptee's chart into the web-layer chart; Chart calls it only while no wrapper
        /// is cached.
        /// </summary>
        private readonly Func<IAdmReportChart, IReportChart> chartFactory;
        /// <summary>
        /// Cached chart wrapper; stays null until Chart is first read.
        /// </summary>
        private IReportChart chart;

        /// <summary>
        /// Wraps <paramref name="adaptee"/>.
        /// </summary>
        /// <param name="adaptee">Adaptee object.</param>
        /// <param name="context"><see cref="AdsiAdapterContext"/>.</param>
        /// <param name="chartFactory">A factory for <see cref="IReportChart"/> objects.</param>
        public ReportOverviewItemBuilder(
            IAdmReportOverviewItemBuilder adaptee,
            AdsiAdapterContext context,
            Func<IAdmReportChart, IReportChart> chartFactory)
            : base(adaptee, context)
        {
            if (chartFactory == null)
            {
                throw new ArgumentNullException("chartFactory");
            }

            this.chartFactory = chartFactory;
        }

        /// <inheritdoc/>
        public ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM State
        {
            get { return Adaptee.State; }
        }

        /// <inheritdoc/>
        public IReportChart Chart
        {
            get
            {
                // Wraps lazily on first read, so later reads return the same wrapper object
                // instead of calling the factory again.
                if (this.chart == null)
                {
                    this.chart = this.chartFactory(Adaptee.Chart);
                    //// adaptee provider is the same all the time, so it is OK to cache child object
                }

                return this.chart;
            }
        }

        /// <inheritdoc/>
        public IList<OperationResultMessageDto> GetGenerationLog()
        {
            // Converts the log anew on every call; nothing is cached, so each call reflects
            // whatever log the adaptee holds at that moment.
            return Context.AdsiConvert.CreateMessagesFromExecutionLog(Adaptee.ReportGenerationLog);
        }

        /// <inheritdoc/>
        public IList<OperationResultMessageDto> GetDataRetrievalLog()
        {
            return Context.AdsiConvert.CreateMessagesFromExecutionLog(Adaptee.DataRetrievalLog);
        }

        /// <inheritdoc/>
        public IList<OperationResultMessageDto> GetChartLog()
        {
            return Context.AdsiConvert.CreateMessagesFromExecutionLog(Adaptee.ChartLog);
        }

        /// <inheritdoc/>
        public int ReportItemCount
        {
            get { return Adaptee.ReportItemCount; }
        }

        /// <inheritdoc/>
        public void Build()
        {
            Adaptee.Build();
        }

        /// <inheritdoc/>
        public void Cancel()
        {
            Adaptee.Cancel();
        }

        /// <inheritdoc/>
        public object GetChartData()
        {
            // Unlike the other members here, which let adaptee exceptions propagate as thrown,
            // this one passes any failure through NormalizeException and throws the result in its
            // place.
            try
            {
                return Adaptee.GetChartData();
            }
            catch (Exception ex)
            {
                throw Context.AdsiConvert.NormalizeException(ex);
            }
        }
    }
}
