using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Represents the settings that are needed for the web admin's Configurator.
    /// </summary>
    [ComVisible(true)]
    [Guid("C79475EE-5582-520B-8E53-0DBCCD2CC974")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIConfiguratorSettings
    {
        bool IsAutologonEnabled { get; set; }
    }
}
