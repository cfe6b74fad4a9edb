/*
 * Holds the CSV output settings: the column separator, the multi-value separator and the
 * line-break style, with DocumentType always ADM_RES_CSV. ReportDocument copies these three values
 * onto the raw CSV document during Init.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports.Document;
using Daldalio.Adaxes.Utils;
using System;

namespace Daldalio.Adaxes.Web.Common.Reports.Documents
{
    public class CsvReportDocumentOptions : ReportDocumentOptions
    {
        private string columnSeparator;
        private string multiValueSeparator;
        private ADM_LINEBREAK_ENUM lineBreak;

        public CsvReportDocumentOptions(
            string columnSeparator, 
            string multiValueSeparator, 
            ADM_LINEBREAK_ENUM lineBreak)
        {
            // Both separators must be non-empty strings, and ADM_LB_NONE is rejected with
            // ArgumentOutOfRangeException, so every instance holds a separator pair and a
            // line-break choice other than none.
            ExceptionHelper.ThrowIfNullOrEmpty(columnSeparator, "columnSeparator");
            ExceptionHelper.ThrowIfNullOrEmpty(multiValueSeparator, "multiValueSeparator");
            if (lineBreak == ADM_LINEBREAK_ENUM.ADM_LB_NONE)
            {
                throw new ArgumentOutOfRangeException("lineBreak");
            }

            this.columnSeparator = columnSeparator;
            this.multiValueSeparator = multiValueSeparator;
            this.lineBreak = lineBreak;
        }

        public override ADM_REPORTDOCUMENTTYPE_ENUM DocumentType
        {
            get { return ADM_REPORTDOCUMENTTYPE_ENUM.ADM_RES_CSV; }
        }

        public string ColumnSeparator
        {
            get { return columnSeparator; }
        }

        public string MultiValueSeparator
        {
            get { return multiValueSeparator; }
        }

        public ADM_LINEBREAK_ENUM LineBreak
        {
            get { return lineBreak; }
        }
    }
}
