/*
 * Abstract base for per-format options; DocumentType tells ReportDocument.Init and the JSON
 * converter which subclass an instance is.
 */
namespace Daldalio.Adaxes.Web.Common.Reports.Documents
{
    using Def = Daldalio.Adaxes.Interop.Adsi.Reports.Document;

    public abstract class ReportDocumentOptions
    {
        public abstract Def.ADM_REPORTDOCUMENTTYPE_ENUM DocumentType
        {
            get;
        }

        protected ReportDocumentOptions()
        { }
    }
}
