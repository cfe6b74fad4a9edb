namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Includes metadata that defines a "Get-AdmAccountToken" cmdlet.
/// </summary>
interface IGetAdmAccountTokenCommand : IIdentityCommand
{
    /// <summary>
    /// Gets the Name parameter value.
    /// </summary>
    string Name { get; }
}
