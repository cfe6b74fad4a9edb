/*
 * Exposes a PowerShell drive's credential, name and root through an interface.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.PowerShellModule.Core;

/// <summary>
/// Wraps System.Management.Automation.PSDriveInfo.
/// </summary>
interface IDriveInfo
{
    PSCredential Credential { get; }
    string Name { get; }
    string Root { get; }
}
