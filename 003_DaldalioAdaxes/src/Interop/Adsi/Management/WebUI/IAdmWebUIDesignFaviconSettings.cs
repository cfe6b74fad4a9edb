using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Class that stores information about favicon image for Adaxes Web User Interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("84D10BFA-257F-5C09-A4FD-18B080644B6D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDesignFaviconSettings
    {
        byte[] FaviconBytes { get; set; }
    }
}
