/*
 * Holds the Web interface service's application base URI and a show-object path template, both
 * readable and writable strings on a dual COM interface.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebInterface
{
    /// <summary>
    /// Represents Adaxes Web Interface service's settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("5DEF66B3-7983-5E72-94C0-297AF85F4E24")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebInterfaceService
    {
        string ApplicationBaseUri { get; set; }

        string ShowObjectPathTemplate { get; set; }
    }
}
