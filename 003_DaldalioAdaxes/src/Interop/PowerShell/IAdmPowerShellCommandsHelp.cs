using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.PowerShell
{
    /// <summary>
    /// Help of the PowerShell commands available to scripts on the server.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmPowerShellCommandsHelp
    {
        int CmdletCount { get; }

        /// <summary>
        /// Index runs from zero to CmdletCount minus one.
        /// </summary>
        IAdmPowerShellCmdletHelpInfo GetCmdletHelpInfo(int indexArg);
    }
}
