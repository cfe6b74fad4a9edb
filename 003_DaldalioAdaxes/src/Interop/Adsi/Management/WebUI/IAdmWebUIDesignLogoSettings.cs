using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Class that stores information about logo that is displayed in the header of WebUI.
    /// </summary>
    [ComVisible(true)]
    [Guid("8D9D8109-DDCC-5404-BC2D-434BD4E9729E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDesignLogoSettings
    {
        bool LogoEnabled { get; set; }

        byte[] LogoBytes { get; set; }
    }
}
