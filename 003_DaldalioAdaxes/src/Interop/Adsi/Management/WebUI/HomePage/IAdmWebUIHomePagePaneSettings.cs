using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage
{
    /// <summary>
    /// Represents common home page pane settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("272AC7D5-A39D-5421-ACD6-D5A3688E0D4B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIHomePagePaneSettings
    {
        bool Enabled { get; set; }
    }
}
