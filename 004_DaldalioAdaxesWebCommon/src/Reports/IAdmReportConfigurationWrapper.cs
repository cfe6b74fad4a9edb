/*
 * Wraps a report configuration and exposes its chart wrapper, configuration info, default
 * arguments, columns and raw interop object; the info and argument calls can optionally resolve
 * value references.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    public interface IAdmReportConfigurationWrapper
    {
        IAdmReportChartWrapper Chart { get; }

        ReportConfigurationInfo GetConfigurationInfo(bool resolveValueRefs);
        ReportArguments GetDefaultArguments(bool resolveValueRefs);
        ReportColumns GetColumns();
        IAdmReportConfiguration GetWrappedObject();
    }
}
