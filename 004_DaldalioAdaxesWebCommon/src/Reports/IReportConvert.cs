/*
 * Converts report data between interop and web-layer types. Report info comes from a search result
 * or from a raw report with an optional chart type. Scopes and arguments are read from raw form,
 * and arguments are written back to raw form using a configuration. Column objects are turned into
 * names.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    public interface IReportConvert
    {
        ReportInfo CreateReportInfo(AdmSearchResult searchResult);
        ReportInfo CreateReportInfo(IAdmReport rawReport, ADM_REPORTCHARTTYPE_ENUM? chartType);

        ReportScope FromRawScope(IAdmReportScope rawScope, bool valueRefsAllowed);
        ReportArguments FromRawArguments(IAdmReportArguments rawArguments, bool valueRefsAllowed);
        IAdmReportArguments ToRawArguments(ReportArguments arguments, IAdmReportConfigurationWrapper configuration);

        string ToColumnName(object column);
        string[] ToColumnNames(object[] columns);
    }
}
