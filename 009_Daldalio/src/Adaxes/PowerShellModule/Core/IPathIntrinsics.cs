namespace Daldalio.Adaxes.PowerShellModule.Core;

/// <summary>
/// Wraps the corresponding property of System.Management.Automation.SessionState class.
/// </summary>
interface IPathIntrinsics
{
    /// <summary>
    /// Gets hold of the current location.
    /// </summary>
    IPathInfo CurrentLocation { get; }
}
