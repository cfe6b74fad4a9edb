/*
 * Carries what Generate collects about one report run to the factory that creates the result
 * object. It requires raw arguments and a list items holder, while the chart is optional.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Web.Common.Core.ListItems;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    public class CreateGenerateReportResultParams
    {
        private Guid reportId;
        private IAdmReportArguments reportArguments;
        private AdmListItemsSyncHolder listItemsHolder;
        private IAdmReportChartWrapper chart;

        /// <summary>
        /// Throws on null raw arguments or a null holder. A null chart is accepted and means the
        /// result has no chart data.
        /// </summary>
        public CreateGenerateReportResultParams(Guid reportId, IAdmReportArguments reportArguments, AdmListItemsSyncHolder listItemsHolder, IAdmReportChartWrapper chart)
        {
            if (reportArguments == null)
                throw new ArgumentNullException(nameof(reportArguments));
            if (listItemsHolder == null)
                throw new ArgumentNullException(nameof(listItemsHolder));

            this.reportId = reportId;
            this.reportArguments = reportArguments;
            this.listItemsHolder = listItemsHolder;
            this.chart = chart;
        }

        #region Properties

        public Guid ReportId
        {
            get { return reportId; }
        }

        public IAdmReportArguments ReportArguments
        {
            get { return reportArguments; }
        }

        public AdmListItemsSyncHolder ListItemsHolder
        {
            get { return listItemsHolder; }
        }

        #endregion

        #region Chart

        /// <summary>
        /// Null unless the caller asked to preload chart data and the report's chart was enabled.
        /// </summary>
        public IAdmReportChartWrapper Chart
        {
            get { return chart; }
        }

        #endregion
    }
}
