/*
 * Holds the Web interface configurator's settings; its one settable flag switches automatic logon
 * on or off.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebInterface
{
    /// <summary>
    /// Settings of the Web interface configurator.
    /// </summary>
    [ComVisible(true)]
    [Guid("7B684C86-C151-5B13-9501-D1F871878D21")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebInterfaceConfiguratorSettings
    {
        bool AutoLogonEnabled { get; set; }
    }
}
