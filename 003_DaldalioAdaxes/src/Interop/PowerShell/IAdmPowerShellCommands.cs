using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.PowerShell
{
    /// <summary>
    /// The PowerShell commands available to scripts on the server.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmPowerShellCommands
    {
        int CmdletCount { get; }

        /// <summary>
        /// Index runs from zero to CmdletCount minus one.
        /// </summary>
        IAdmPowerShellCmdletInfo GetCmdletInfo(int indexArg);
    }
}
