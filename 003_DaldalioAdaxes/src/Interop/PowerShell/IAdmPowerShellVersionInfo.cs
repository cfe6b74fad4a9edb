using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.PowerShell
{
    /// <summary>
    /// Which PowerShell version scripts need and whether the server has it.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmPowerShellVersionInfo
    {
        string MinimumRequiredVersion { get; }

        bool MinimumRequiredVersionInstalled { get; }

        void PingIAdmPowerShellVersionInfo();
    }
}
