/*
 * Describes one report-backed chart on the home page: an id, an enable switch, a flag about the
 * total count chart, a title, and the report it draws from with its arguments.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage
{
    /// <summary>
    /// Represents a report chart item on the home page.
    /// </summary>
    [ComVisible(true)]
    [Guid("41E71016-A3FB-59D8-9824-95CE403D681C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIHomePageChartItem
    {
        string Id { get; set; }

        bool Enabled { get; set; }

        bool ForceUseTotalCountChart { get; set; }

        string Title { get; set; }

        string ReportId { get; set; }

        /// <summary>
        /// The IAdmReportArguments object comes from the Reports namespace and is set as a whole.
        /// </summary>
        IAdmReportArguments ReportArguments { get; set; }
    }
}
