/*
 * Wraps a report. It exposes the report's name, disabled flag, configuration and info. It
 * generates an IGenerateReportResult from ReportArguments, resolves value references in arguments,
 * and manages pin state with Pin, Unpin and IsPinned.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    public interface IAdmReportWrapper : IAdmTopWrapper
    {
        string ReportName { get; }
        bool Disabled { get; }

        IAdmReportConfigurationWrapper GetConfiguration();
        ReportInfo GetReportInfo(FetchReportInfoOptions fetchInfoOptions);

        IGenerateReportResult Generate(ReportArguments arguments);
        ReportArguments ResolveValueReferences(ReportArguments reportArgs);

        bool IsPinned();
        void Pin(string displayName, ReportArguments arguments);
        void Unpin();
    }
}
