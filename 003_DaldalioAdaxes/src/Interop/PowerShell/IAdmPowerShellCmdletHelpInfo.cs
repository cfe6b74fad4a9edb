using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.PowerShell
{
    /// <summary>
    /// Help of one PowerShell command: its synopsis and the descriptions of its parameters.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmPowerShellCmdletHelpInfo
    {
        string Name { get; }

        string Synopsis { get; }

        /// <summary>
        /// The parameter names; ParameterDescriptions holds their descriptions at the same indexes.
        /// </summary>
        string[] ParameterNames { get; }

        string[] ParameterDescriptions { get; }
    }
}
