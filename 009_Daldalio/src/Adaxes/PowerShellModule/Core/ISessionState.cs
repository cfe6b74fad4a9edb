namespace Daldalio.Adaxes.PowerShellModule.Core;

/// <summary>
/// Wraps System.Management.Automation.SessionState class.
/// </summary>
interface ISessionState
{
    /// <summary>
    /// Exposes only the two SessionState members this module uses.
    /// </summary>
    IPathIntrinsics Path { get; }
    IPSModuleInfo Module { get; }
}
