/*
 * Carries what ReportDocument.Init needs: the format-specific options, which must be non-null, and
 * optional column settings. A null Columns tells Init to leave the raw document's own column
 * settings in place.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Reports.Documents
{
    public class ReportDocumentInitInfo
    {
        private ReportDocumentOptions documentOptions;
        private ReportColumns columns;

        public ReportDocumentInitInfo(ReportDocumentOptions documentOptions, ReportColumns columns)
        {
            if (documentOptions == null)
            {
                throw new ArgumentNullException("documentOptions");
            }

            this.documentOptions = documentOptions;
            this.columns = columns;
        }

        public ReportDocumentOptions DocumentOptions
        {
            get { return documentOptions; }
        }

        public ReportColumns Columns
        {
            get { return columns; }
        }
    }
}
