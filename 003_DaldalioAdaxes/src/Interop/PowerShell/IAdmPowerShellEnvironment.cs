using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.PowerShell
{
    /// <summary>
    /// Represents the PowerShell system on the server.
    /// </summary>
    [Guid("19DFAF2D-9710-4419-A0B3-2CBA522F4DEA")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmPowerShellEnvironment
    {
        /// <summary>
        /// Determines whether PowerShell is installed.
        /// </summary>
        bool PowerShellInstalled { get; }

        /// <summary>
        /// Determines whether PowerShell v2 is supported.
        /// </summary>
        bool PowerShell2Supported { get; }

        /// <summary>
        /// Gets the PowerShell commands in the specified collection of modules.
        /// </summary>
        /// <param name="modulesArg">An array of the names or paths to the modules that contain the commands being retrieved.</param>
        /// <returns>The collection of PowerShell commands.</returns>
        IAdmPowerShellCommands GetPowerShellCommands(string[] modulesArg);

        /// <summary>
        /// Gets the PowerShell commands help in the specified collection of modules.
        /// </summary>
        /// <param name="modulesArg">An array of the names or paths to the modules that contain the commands being retrieved.</param>
        /// <returns>The collection of PowerShell commands help.</returns>
        IAdmPowerShellCommandsHelp GetPowerShellCommandsHelp(string[] modulesArg);

        /// <summary>
        /// Gets the available modules in the PowerShell system.
        /// </summary>
        string[] GetModules();

        /// <summary>
        /// Lets a client check that the COM object is still reachable without doing any PowerShell
        /// work.
        /// </summary>
        void PingIAdmPowerShellEnvironment();
    }
}
