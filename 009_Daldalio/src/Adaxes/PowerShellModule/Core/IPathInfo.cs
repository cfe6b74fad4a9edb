/*
 * Exposes a location's drive, provider, PowerShell path and provider-native path through an
 * interface.
 */
namespace Daldalio.Adaxes.PowerShellModule.Core;

/// <summary>
/// Wraps System.Management.Automation.PathInfo class.
/// </summary>
interface IPathInfo
{
    IDriveInfo Drive { get; }
    string Path { get; }
    IProviderInfo Provider { get; }
    string ProviderPath { get; }
}
