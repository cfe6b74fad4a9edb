using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.PowerShell
{
    /// <summary>
    /// One PowerShell command: its name, syntax and aliases.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmPowerShellCmdletInfo
    {
        string Name { get; }

        /// <summary>
        /// The syntax of the command as PowerShell shows it.
        /// </summary>
        string Definition { get; }

        string[] Aliases { get; }
    }
}
