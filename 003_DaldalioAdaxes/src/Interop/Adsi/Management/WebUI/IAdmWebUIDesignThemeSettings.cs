using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Theme settings of the Web interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("AD6ED4D6-0C0E-5ABF-ABC4-0B7F20DABFD1")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDesignThemeSettings
    {
        bool AllowDarkMode { get; set; }
    }
}
