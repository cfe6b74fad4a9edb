/*
 * Represents one report generation run. It exposes ready and aborted flags, the report id, the
 * arguments in both interop and web form, and the list items held in an AdmListItemsSyncHolder. It
 * also returns chart data and the generation and data-retrieval logs, checks for restricted items
 * against an IConfigurationRestrictor, and can be stopped.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    public interface IGenerateReportResult
    {
        bool IsReady { get; }
        bool IsAborted { get; }
        Guid ReportId { get; }
        IAdmReportArguments RawReportArguments { get; }
        ReportArguments ReportArguments { get; }
        AdmListItemsSyncHolder ListItemsHolder { get; }

        ReportChartData GetChartData();
        IList<OperationResultMessage> GetGenerationLog();
        IList<OperationResultMessage> GetDataRetrievalLog();

        bool HasRestrictedItems(IConfigurationRestrictor configurationRestrictor);

        void Stop();
    }
}
