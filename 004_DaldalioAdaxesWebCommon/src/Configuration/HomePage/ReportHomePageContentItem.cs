using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Adaxes.Web.Common.Reports;

namespace Daldalio.Adaxes.Web.Common.Configuration.HomePage
{
    /// <summary>
    /// Represents a report page content item.
    /// </summary>
    public class ReportHomePageContentItem : HomePageContentItem
    {
        private readonly Guid reportId;
        private ReportInfo reportInfo;
        private readonly ReportArguments reportArguments;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportHomePageContentItem"/>
        /// class with the specified identifier, title, report identifier and enabled state.
        /// </summary>
        /// <param name="id">The identifier of the report page content item.</param>
        /// <param name="title">The title of the report page content item.</param>
        /// <param name="enabled">The value specifying whether the report page content item is enabled or not.</param>
        /// <param name="reportId">The report identifier of the report page content item.</param>
        /// <param name="reportArguments">The optional report arguments that should be used when running the report.</param>
        [JsonConstructor]
        public ReportHomePageContentItem(String id, String title, Boolean enabled, Guid reportId, ReportArguments reportArguments)
            : base(id, title, enabled)
        {
            this.reportId = reportId;
            this.reportArguments = reportArguments;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportHomePageContentItem"/>
        /// class with the specified home page content item.
        /// </summary>
        /// <param name="prototype">The report home page content item from which to get initial values.</param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="prototype"/> argument is a null reference.
        /// </exception>
        internal ReportHomePageContentItem(ReportHomePageContentItem prototype)
            : base (prototype)
        {
            this.reportId = prototype.reportId;
            this.reportArguments = prototype.reportArguments;
            // Shallow copy: the arguments and report info objects are shared with the prototype.
            this.reportInfo = prototype.reportInfo;
        }

        #region Public properties

        /// <summary>
        /// Gets the type of the report home page content item.
        /// </summary>
        public override ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType
        {
            get { return ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.adxwh_ReportPage; }
        }

        /// <summary>
        /// Gets the report identifier of the report page content item.
        /// </summary>
        public Guid ReportId
        {
            get { return this.reportId; }
        }

        /// <summary>
        /// Gets or set the report that is displayed by the page content item.
        /// </summary>
        [JsonProperty("$$reportInfo")]
        public ReportInfo ReportInfo
        {
            get { return this.reportInfo; }
            internal set { this.reportInfo = value; }
        }

        /// <summary>
        /// Gets the arguments for a report that is displayed by the page content item.
        /// </summary>
        public ReportArguments ReportArguments
        {
            get { return this.reportArguments; }
        }

        #endregion Public properties
    }
}
