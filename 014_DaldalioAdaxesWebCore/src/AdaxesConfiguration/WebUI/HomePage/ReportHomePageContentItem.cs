/*
 * Home page content item that shows a report. It holds the report's Guid and arguments, plus a
 * ReportInfo that is attached after construction through an internal setter. Its ContentType maps
 * back to this class in the JSON converter.
 */
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage
{
    public class ReportHomePageContentItem : HomePageContentItem
    {
        private readonly Guid reportId;
        private ReportInfo reportInfo;
        private readonly ReportArguments reportArguments;

        #region Constructors

        /// <summary>
        /// Used by Newtonsoft.Json. It leaves reportInfo unset and stores reportId and
        /// reportArguments without checks.
        /// </summary>
        [JsonConstructor]
        public ReportHomePageContentItem(string id, string title, bool enabled, Guid reportId, ReportArguments reportArguments)
            : base(id, title, enabled)
        {
            this.reportId = reportId;
            this.reportArguments = reportArguments;
        }

        /// <summary>
        /// A null prototype is rejected by the base constructor with ArgumentNullException before
        /// this body dereferences it. The copy includes reportInfo.
        /// </summary>
        internal ReportHomePageContentItem(ReportHomePageContentItem prototype)
            : base(prototype)
        {
            reportId = prototype.reportId;
            reportArguments = prototype.reportArguments;
            reportInfo = prototype.reportInfo;
        }

        #endregion
        #region Properties

        public override ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType => ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM.ADM_WEBUI_HPCT_REPORT;

        public Guid ReportId => reportId;

        /// <summary>
        /// Serialized under the JSON name "$$reportInfo". Only code in this assembly can assign it.
        /// </summary>
        [JsonProperty("$$reportInfo")]
        public ReportInfo ReportInfo
        {
            get => reportInfo;

            internal set => reportInfo = value;
        }

        public ReportArguments ReportArguments => reportArguments;

        #endregion
    }
}
