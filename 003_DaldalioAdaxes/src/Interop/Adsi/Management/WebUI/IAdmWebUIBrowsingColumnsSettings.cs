/*
 * Holds the grid view column settings as one array and offers GetTagHash, which takes no input and
 * returns an int computed by the implementation.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Web interface browsing columns settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("870C3484-F41C-585D-BBB6-03133F046BF0")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIBrowsingColumnsSettings
    {
        IAdmWebUIGridViewColumnSettings[] Columns { get; set; }

        int GetTagHash();
    }
}
