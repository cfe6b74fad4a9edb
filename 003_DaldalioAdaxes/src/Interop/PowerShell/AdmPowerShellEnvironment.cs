/*
 * Reports PowerShell availability, version requirements, the available commands, their help and
 * the module names to COM clients. Each member returns a value from the static PowerShellHelper or
 * PowerShellEnvironmentCache types, and the class keeps no state of its own.
 */
using System;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Interop.PowerShell
{
    /// <summary>
    /// The fixed Guid is the class identity COM clients use to create it, so changing it breaks
    /// existing registrations.
    /// </summary>
    [ComVisible(true)]
    [Guid("7B0398F9-0702-45B7-BFDF-03C71946E20B")]
    public sealed class AdmPowerShellEnvironment : IAdmPowerShellEnvironment, IAdmPowerShellVersionInfo
    {
        #region IAdmPowerShellEnvironment members

        /// <summary>
        /// Gets a value indicating whether the PowerShell is installed.
        /// </summary>
        public bool PowerShellInstalled
        {
            get
            {
                return PowerShellHelper.PowerShellInstalled;
            }
        }

        public bool PowerShell2Supported
        {
            get
            {
                return PowerShellHelper.PowerShellv3Supported;
            }
        }

        public IAdmPowerShellCommands GetPowerShellCommands(string[] modulesArg)
        {
            return PowerShellEnvironmentCache.GetCommands();
        }

        public IAdmPowerShellCommandsHelp GetPowerShellCommandsHelp(string[] modulesArg)
        {
            return PowerShellEnvironmentCache.GetCommandsHelp();
        }

        public string[] GetModules()
        {
            return PowerShellEnvironmentCache.GetModules();
        }

        #endregion

        #region for CodeCheckUp

        /// <summary>
        /// The empty body means a call does nothing beyond reaching this object through
        /// IAdmPowerShellEnvironment.
        /// </summary>
        public void PingIAdmPowerShellEnvironment()
        {
            // Do nothing
        }

        #endregion

        #region IAdmPowerShellVersionInfo members

        public string MinimumRequiredVersion
        {
            get
            {
                return PowerShellHelper.MinimumRequiredVersion;
            }
        }

        public bool MinimumRequiredVersionInstalled
        {
            get
            {
                return PowerShellHelper.MinimumRequiredVersionInstalled;
            }
        }

        /// <summary>
        /// As with the other ping method, a call only reaches the object, here through
        /// IAdmPowerShellVersionInfo.
        /// </summary>
        public void PingIAdmPowerShellVersionInfo()
        {
            // Do nothing
        }

        #endregion
    }
}
