namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Interface to be implemented by "Remove-AdmAccountToken" cmdlet.
/// </summary>
interface IRemoveAdmAccountTokenCommand : IIdentityCommand, IOperationReasonCommand
{
    /// <summary>
    /// Gets the Name parameter value.
    /// </summary>
    string Name { get; }
}
