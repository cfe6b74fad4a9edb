/*
 * Holds report and overview visibility settings. Reports and overviews each get a show flag, a
 * visibility mode and a list of specific names. Further flags cover scheduled, recently viewed,
 * self-scheduled and pinned reports.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Provides access to reports behavior settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("0543BEE6-FC92-583A-A097-9BFD7A3A1AAD")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIReportsSettings
    {
        bool ShowOverviewsEnabled { get; set; }

        ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM OverviewVisibilityMode { get; set; }

        /// <summary>
        /// A string array that is assigned as a whole; the interface has no per-item add or remove.
        /// </summary>
        string[] SpecificOverviews { get; set; }

        bool ShowReportsEnabled { get; set; }

        string[] SpecificReports { get; set; }

        ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM ReportsVisibilityMode { get; set; }

        bool ShowScheduledReportsEnabled { get; set; }

        bool ShowRecentlyViewedReportsEnabled { get; set; }

        bool SelfSchedulingOfReportsEnabled { get; set; }

        bool PinningOfReportsEnabled { get; set; }
    }
}
