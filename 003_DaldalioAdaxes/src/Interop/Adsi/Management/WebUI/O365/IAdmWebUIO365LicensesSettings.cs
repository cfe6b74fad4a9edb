/*
 * Controls the display of Microsoft 365 licenses through an enable flag, a string array of
 * licenses and a filter. The filter's enum has SPECIFIED as 0, its default value, and ALL as 1.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.O365
{
    /// <summary>
    /// Web interface o 365 licenses settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("2CFF3A7C-BEBA-5DFC-8EF8-679EEDA3E4CB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIO365LicensesSettings
    {
        bool Enabled { get; set; }

        ADM_WEBUI_O365LICENSESVISIBILITY_ENUM VisibleLicensesFilter { get; set; }

        string[] VisibleLicenses { get; set; }
    }
}
