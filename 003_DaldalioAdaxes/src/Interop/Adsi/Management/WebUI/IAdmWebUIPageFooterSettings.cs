using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Settings of the page footer of the Web interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("72B498B0-752A-5945-BF6C-1CE1C0AE1DC2")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIPageFooterSettings
    {
        bool CustomFooterEnabled { get; set; }

        string CustomFooterHtml { get; set; }
    }
}
