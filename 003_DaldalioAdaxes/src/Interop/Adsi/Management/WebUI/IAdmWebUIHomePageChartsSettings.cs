/*
 * Pairs a read-write on/off switch for home page charts with a getter-only chart collection. The
 * chart list is worked on through IAdmWebUIHomePageChartItemsCollection rather than replaced.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Web interface home page charts settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("185292B5-93FE-5B76-9990-0531F108972E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIHomePageChartsSettings
    {
        bool Enabled { get; set; }

        IAdmWebUIHomePageChartItemsCollection Charts { get; }
    }
}
