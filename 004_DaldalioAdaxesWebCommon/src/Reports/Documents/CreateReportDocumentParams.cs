/*
 * Bundles what is needed to build a ReportDocument: the raw document object, a title and,
 * optionally, the report with its arguments. The two constructors give two valid shapes and check
 * them up front, so ReportDocument can copy the values without further checks.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Utils;
using System;

namespace Daldalio.Adaxes.Web.Common.Reports.Documents
{
    public class CreateReportDocumentParams
    {
        private IAdmReportDocument rawDocument;
        private string customTitle;
        private IAdmReportWrapper report;
        private ReportArguments reportArguments;

        /// <summary>
        /// Document-only form: Report and ReportArguments stay null, and the title must be a
        /// non-empty string.
        /// </summary>
        public CreateReportDocumentParams(IAdmReportDocument rawDocument, string customTitle)
        {
            if (rawDocument == null)
            {
                throw new ArgumentNullException("rawDocument");
            }

            ExceptionHelper.ThrowIfNullOrEmpty(customTitle, "customTitle");

            this.rawDocument = rawDocument;
            this.customTitle = customTitle;
        }

        /// <summary>
        /// Report form: document, report and arguments must all be non-null, but customTitle is not
        /// checked here and may be null or empty.
        /// </summary>
        public CreateReportDocumentParams(IAdmReportDocument rawDocument, IAdmReportWrapper report, ReportArguments reportArguments, string customTitle)
        {
            if (rawDocument == null)
            {
                throw new ArgumentNullException("rawDocument");
            }
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }
            if (reportArguments == null)
            {
                throw new ArgumentNullException("reportArguments");
            }

            this.rawDocument = rawDocument;
            this.customTitle = customTitle;
            this.report = report;
            this.reportArguments = reportArguments;
        }

        public IAdmReportDocument RawDocument
        {
            get { return rawDocument; }
        }

        public string CustomTitle
        {
            get { return customTitle; }
        }

        public IAdmReportWrapper Report
        {
            get { return report; }
        }

        public ReportArguments ReportArguments
        {
            get { return reportArguments; }
        }
    }
}
