/*
 * Describes one home page chart: an id, a title, the Guid of a report, arguments for that report
 * and two flags. The report's ReportInfo is not a constructor argument and is attached afterwards
 * through an internal setter. A copy constructor duplicates an existing item, including whatever
 * ReportInfo it already carries.
 */
using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage
{
    public class HomePageChartItem
    {
        private readonly string id;
        private readonly string title;
        private readonly Guid reportId;
        /// <summary>
        /// The only field that is not readonly. Outside the constructors it changes only through
        /// the ReportInfo setter.
        /// </summary>
        private ReportInfo reportInfo;
        private readonly bool enabled;
        private readonly bool forceUseTotalCountChart;
        private readonly ReportArguments reportArguments;

        #region Properties

        /// <summary>
        /// Used by Newtonsoft.Json for deserialization. It leaves reportInfo at its default, and
        /// values are stored without validation.
        /// </summary>
        [JsonConstructor]
        public HomePageChartItem(string id, string title, Guid reportId, bool enabled, ReportArguments reportArguments, bool forceUseTotalCountChart)
        {
            this.id = id;
            this.title = title;
            this.reportId = reportId;
            this.enabled = enabled;
            this.reportArguments = reportArguments;
            this.forceUseTotalCountChart = forceUseTotalCountChart;
        }

        /// <summary>
        /// Copies every field, including reportInfo, which the JSON constructor never sets. A null
        /// prototype throws before anything is read.
        /// </summary>
        public HomePageChartItem(HomePageChartItem prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException(nameof(prototype));
            }

            id = prototype.id;
            title = prototype.title;
            reportId = prototype.reportId;
            reportInfo = prototype.reportInfo;
            enabled = prototype.enabled;
            forceUseTotalCountChart = prototype.forceUseTotalCountChart;
            reportArguments = prototype.reportArguments;
        }

        public string Id => id;

        public string Title => title;

        public Guid ReportId => reportId;

        /// <summary>
        /// Serialized under the JSON name "$$reportInfo" rather than "ReportInfo". Only code in
        /// this assembly can assign it.
        /// </summary>
        [JsonProperty("$$reportInfo")]
        public ReportInfo ReportInfo
        {
            get => reportInfo;

            internal set => reportInfo = value;
        }

        public bool Enabled => enabled;

        public ReportArguments ReportArguments => reportArguments;

        public bool ForceUseTotalCountChart => forceUseTotalCountChart;

        #endregion
    }
}
