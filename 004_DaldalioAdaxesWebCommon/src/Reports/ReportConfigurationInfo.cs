/*
 * Gathers what a report page needs before generation: the available scopes, the parameter
 * definitions, the columns, the chart, related reports and whether the report generates when
 * opened. The constructor rejects a null scopes, parameters, columns or related reports argument,
 * so those properties are never null. The chart is optional and may be null.
 */
using Daldalio.Adaxes.Web.Common.Parameters;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    public class ReportConfigurationInfo
    {
        private ReportScope[] scopes;
        private ParameterInfo[] parameters;
        private ReportColumns columns;
        private ReportChartInfo chart;
        private ReportInfo[] relatedReports;
        private bool generateOnOpen;

        /// <summary>
        /// Arrays are stored as given and exposed through read-only list views. An empty array is
        /// accepted wherever null is not.
        /// </summary>
        public ReportConfigurationInfo(ReportScope[] scopes, ParameterInfo[] parameters,
                ReportColumns columns, ReportChartInfo chart, ReportInfo[] relatedReports, bool generateOnOpen)
        {
            if (scopes == null)
                throw new ArgumentNullException(nameof(scopes));
            if (parameters == null)
                throw new ArgumentNullException(nameof(parameters));
            if (columns == null)
                throw new ArgumentNullException(nameof(columns));
            if (relatedReports == null)
                throw new ArgumentNullException(nameof(relatedReports));

            this.scopes = scopes;
            this.parameters = parameters;
            this.columns = columns;
            this.chart = chart;
            this.relatedReports = relatedReports;
            this.generateOnOpen = generateOnOpen;
        }

        #region Properties

        public IReadOnlyList<ReportScope> Scopes
        {
            get { return scopes; }
        }

        public IReadOnlyList<ParameterInfo> Parameters
        {
            get { return parameters; }
        }

        public ReportColumns Columns
        {
            get { return columns; }
        }

        /// <summary>
        /// Null when the report has no chart information.
        /// </summary>
        public ReportChartInfo Chart
        {
            get { return chart; }
        }

        public IReadOnlyList<ReportInfo> RelatedReports
        {
            get { return relatedReports; }
        }

        public bool GenerateOnOpen
        {
            get { return generateOnOpen; }
        }

        #endregion
    }
}
