/*
 * Reads the pinned-report entries from the interop object, turns each into a PinnedReportDto,
 * keeps those whose report GUID passes an optional predicate, and sorts them by the name they
 * display. GetAdmPinnedReports wraps the single interop call with enter and exit trace logging and
 * rethrows failures through AdsiConvert.NormalizeException. GetPinnedReportsAsync then builds a
 * report object for each entry through Context.ObjectCreator and awaits its DTO one entry at a
 * time.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Models.ServiceConfiguration.Reports;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using ReportDto = Daldalio.Adaxes.Models.ServiceConfiguration.Reports.ReportDto;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Reports
{
    [ServiceRegistration(typeof(IPinnedReportsOps))]
    public class PinnedReportsOps : BaseAdmTopAdapter<IAdmPinnedReportsOps>, IPinnedReportsOps
    {
        /// <summary>
        /// Converts the raw arguments saved with a pinned entry into the DTO form returned to
        /// callers.
        /// </summary>
        private readonly IReportConvert reportConvert;

        public PinnedReportsOps(IAdmTop adaptee, AdmTopAdapterContext context, IReportConvert reportConvert)
            : base(adaptee, context)
        {
            if (reportConvert == null)
            {
                throw new ArgumentNullException(nameof(reportConvert));
            }

            this.reportConvert = reportConvert;
        }


        /// <summary>
        /// A null predicate keeps every entry. Entries whose DTO is not the models ReportDto are
        /// dropped without error, and a null or empty interop list yields an empty array.
        /// </summary>
        public async Task<PinnedReportDto[]> GetPinnedReportsAsync(Func<Guid, bool>? predicate)
        {
            var admPinnedReports = GetAdmPinnedReports();
            if (admPinnedReports.IsNullOrEmpty())
            {
                return Array.Empty<PinnedReportDto>();
            }

            // The capacity is only an upper bound, because skipped or filtered entries leave the
            // list shorter.
            var result = new List<PinnedReportDto>(admPinnedReports.Length);
            for (int i = 0; i < admPinnedReports.Length; ++i)
            {
                var admPinnedReport = admPinnedReports[i];
                // The ReportDto alias names the models type, so the as-cast yields null for any
                // other DTO kind.
                var reportDto = await Context
                    .ObjectCreator.Create<IReport>(admPinnedReport.Report, Context)
                    .ToDtoAsync(new CreateDirectoryObjectDtoParameters()) as ReportDto;
                if (reportDto is null)
                {
                    continue;
                }

                // The filter runs after conversion because it needs the report GUID, so
                // filtered-out entries still pay for a DTO build.
                if (!(predicate is null || predicate(reportDto.Guid)))
                {
                    continue;
                }

                // An empty pinned name is stored as null, so the sort below falls back to the
                // report's own name.
                var dto = new PinnedReportDto
                {
                    Report = reportDto,
                    DisplayName = string.IsNullOrEmpty(admPinnedReport.DisplayName) ? null : admPinnedReport.DisplayName
                };
                // Without stored arguments, Arguments keeps its initializer default.
                if (!(admPinnedReport.ReportArguments is null))
                {
                    dto.Arguments = reportConvert.FromRawArguments(admPinnedReport.ReportArguments, false);
                }

                result.Add(dto);
            }

            // For example, an entry pinned as "" on report "Zeta" sorts as "Zeta", after an entry
            // pinned as "Alpha". The comparison uses the current culture, so the order follows the
            // culture of the calling thread.
            result.Sort(
                (x, y) =>
                    StringComparer.CurrentCulture.Compare(
                        x.DisplayName ?? x.Report.DisplayName,
                        y.DisplayName ?? y.Report.DisplayName
                    )
            );

            return result.ToArray();
        }


        private IAdmPinnedReport[] GetAdmPinnedReports()
        {
            var interop = Adaptee;
            try
            {
                Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmPinnedReportsOps.GetPinnedReports");
                var reports = interop.GetPinnedReports();
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmPinnedReportsOps.GetPinnedReports");
                return reports;
            }
            catch (Exception e)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmPinnedReportsOps.GetPinnedReports", e);
                // The trace is written before the normalized exception replaces the original one.
                throw Context.AdsiConvert.NormalizeException(e);
            }
        }
    }
}
