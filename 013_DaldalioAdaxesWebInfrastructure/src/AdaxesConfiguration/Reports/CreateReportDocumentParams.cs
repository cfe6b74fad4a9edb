/*
 * Bundles a raw report document with its title and, when known, the report and arguments it was
 * built from, so they travel as one read-only argument. Two constructors cover the two shapes:
 * document plus title, or document, report, arguments and title.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports
{
    public class CreateReportDocumentParams
    {
        #region Fields

        private readonly IAdmReportDocument rawDocument;

        private readonly string customTitle;

        private readonly IReport report;

        private readonly ReportArgumentsDto reportArguments;

        #endregion


        #region ctor

        /// <summary>
        /// Only the document and title are required here, and the title must be neither null nor
        /// empty. Report and ReportArguments stay null for objects built this way.
        /// </summary>
        public CreateReportDocumentParams(IAdmReportDocument rawDocument, string customTitle)
        {
            if (rawDocument == null)
            {
                throw new ArgumentNullException(nameof(rawDocument));
            }

            ExceptionHelper.ThrowIfNullOrEmpty(customTitle, nameof(customTitle));

            this.rawDocument = rawDocument;
            this.customTitle = customTitle;
        }

        /// <summary>
        /// Document, report and arguments must all be non-null, but customTitle is stored
        /// unchecked, so CustomTitle may be null or empty when this constructor is used.
        /// </summary>
        public CreateReportDocumentParams(IAdmReportDocument rawDocument, IReport report,
            ReportArgumentsDto reportArguments, string customTitle)
        {
            if (rawDocument == null)
            {
                throw new ArgumentNullException(nameof(rawDocument));
            }

            if (report == null)
            {
                throw new ArgumentNullException(nameof(report));
            }

            if (reportArguments == null)
            {
                throw new ArgumentNullException(nameof(reportArguments));
            }

            this.rawDocument = rawDocument;
            this.customTitle = customTitle;
            this.report = report;
            this.reportArguments = reportArguments;
        }

        #endregion


        #region Properties

        public IAdmReportDocument RawDocument => rawDocument;

        public string CustomTitle => customTitle;

        /// <summary>
        /// Null when the two-argument constructor was used, so callers must check before using it.
        /// </summary>
        public IReport Report => report;

        public ReportArgumentsDto ReportArguments => reportArguments;

        #endregion
    }
}
