using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports.Overviews
{
    /// <summary>
    /// Builds the items of a report overview: those of the main section and those of the sidebar.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmReportOverviewBuilder
    {
        IAdmReportOverviewItemBuilder CreateMainSectionItemBuilder([In] int itemIndexArg);

        IAdmReportOverviewItemBuilder CreateSidebarItemBuilder([In] int itemIndexArg);
    }
}
