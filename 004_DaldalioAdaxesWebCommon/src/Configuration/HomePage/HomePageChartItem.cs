using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Common.Reports;

namespace Daldalio.Adaxes.Web.Common.Configuration.HomePage
{
    /// <summary>
    /// Represents an Adaxes statistics chart in a home page.
    /// </summary>
	public class HomePageChartItem
	{
	    private readonly string id;
		private readonly string title;
		private readonly Guid reportId;
	    /// <summary>
	    /// The only mutable field; it is filled in after construction through the internal setter
	    /// and is not taken from the constructor.
	    /// </summary>
	    private ReportInfo reportInfo;
	    private readonly bool enabled;
        private readonly bool forceUseTotalCountChart;
	    private readonly ReportArguments reportArguments;

        /// <summary>
        /// Initializes a new instance of the <see cref="HomePageChartItem"/>
        /// class with the specified ID and title.
        /// </summary>
        [JsonConstructor]
		public HomePageChartItem(string id, string title, Guid reportId,
            bool enabled,
            ReportArguments reportArguments, bool forceUseTotalCountChart)
		{
			this.id = id;
			this.title = title;
			this.reportId = reportId;
            this.enabled = enabled;
            this.reportArguments = reportArguments;
            this.forceUseTotalCountChart = forceUseTotalCountChart;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HomePageChartItem"/>
        /// class with the specified home page chart item.
        /// </summary>
        /// <param name="prototype">The home page chart item from which to get initial values.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="prototype"/> argument is a null reference.
        /// </exception>
        public HomePageChartItem(HomePageChartItem prototype)
        {
            if (prototype == null)
            {
                throw new ArgumentNullException("prototype");
            }

            this.id = prototype.id;
            this.title = prototype.title;
			this.reportId = prototype.reportId;
            // Copies the references only; ReportArguments and ReportInfo are shared with the
            // prototype, not cloned.
            this.reportInfo = prototype.reportInfo;
            this.enabled = prototype.enabled;
            this.forceUseTotalCountChart = prototype.forceUseTotalCountChart;
            this.reportArguments = prototype.reportArguments;
        }

        #region Public properties

        /// <summary>
		/// Gets the ID of the home page chart item.
		/// </summary>
        public string Id
        {
			get { return this.id; }
        }

		/// <summary>
        /// Gets the title of the home page chart item.
        /// </summary>
        public string Title
        {
			get { return this.title; }
        }

        /// <summary>
		/// Gets the ID of the report that is displayed on the chart.
        /// </summary>
        public Guid ReportId
        {
			get { return this.reportId; }
        }

        /// <summary>
		/// Gets or set the report that is displayed on the chart.
        /// </summary>
        [JsonProperty("$$reportInfo")]
        public ReportInfo ReportInfo
        {
            get { return this.reportInfo; }
            internal set { this.reportInfo = value; }
        }

        /// <summary>
        /// Gets the value specifying whether the chart is displayed in a home page or not.
        /// </summary>
        public bool Enabled
        {
            get { return this.enabled; }
        }

        /// <summary>
        /// Gets the arguments for a report that is displayed on the chart.
        /// </summary>
        public ReportArguments ReportArguments
        {
            get { return this.reportArguments; }
        }

        /// <summary>
        /// Gets whether to use 'total count' chart associated with the specified report
        /// even if the chart type of the report identifies 'Multi-series' chart.
        /// </summary>
        /// <remarks>
        /// The chart type specified for the report identifies
        /// what chart provider is used for the report, and how to display
        /// the report's data on a chart. The total count chart allows
        /// the user quickly estimate the volume of data in multi-series charts.
        /// </remarks>
        public bool ForceUseTotalCountChart
        {
            get { return this.forceUseTotalCountChart; }
        }
        #endregion Public properties
    }
}
