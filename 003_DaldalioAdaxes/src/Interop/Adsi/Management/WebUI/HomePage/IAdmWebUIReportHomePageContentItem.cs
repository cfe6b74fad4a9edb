/*
 * Adds to a home page content item the id of the report to show, that report's arguments, and a
 * page size.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage
{
    /// <summary>
    /// Web interface report home page content item.
    /// </summary>
    [ComVisible(true)]
    [Guid("8522187D-278D-5481-A0C0-7BA14596CF5A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIReportHomePageContentItem : IAdmWebUIHomePageContentItem
    {
        /// <summary>
        /// ReportId and ReportArguments are separate setters, and the interface ties neither one to
        /// the other.
        /// </summary>
        string ReportId { get; set; }

        IAdmReportArguments ReportArguments { get; set; }

        int PageSize { get; set; }
    }
}
