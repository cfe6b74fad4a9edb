/*
 * Identifies one SKU by part number and holds an array of its service settings. Each service
 * setting has a name, a default state and a visibility flag.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.O365
{
    /// <summary>
    /// Web interface o 365 SKU settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("4D068E90-655B-5DE5-BB01-D035AEA3E01B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIO365SkuSettings
    {
        string SkuPartNumber { get; set; }

        IAdmWebUIO365ServiceSettings[] Services { get; set; }
    }
}
