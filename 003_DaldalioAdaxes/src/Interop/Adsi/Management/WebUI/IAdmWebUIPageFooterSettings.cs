using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Provides access to settings of the Adaxes management interface page footer, written in XML format.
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
