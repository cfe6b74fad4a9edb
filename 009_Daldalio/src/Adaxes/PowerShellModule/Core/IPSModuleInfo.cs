namespace Daldalio.Adaxes.PowerShellModule.Core;

/// <summary>
/// Wraps System.Management.Automation.PSModuleInfo.
/// </summary>
interface IPSModuleInfo
{
    /// <summary>
    /// Mirrors PSModuleInfo.Path.
    /// </summary>
    string Path { get; }
}
