namespace Daldalio.Adaxes.PowerShellModule.Core;

/// <summary>
/// Wraps System.Management.Automation.ProviderInfo.
/// </summary>
interface IProviderInfo
{
    /// <summary>
    /// Mirrors ProviderInfo.Name.
    /// </summary>
    string Name { get; }
}
