namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Defines a base interface for removal cmdlets.
/// </summary>
interface IRemoveAdmObjectBaseCommand : IIdentityCommand, IOperationReasonCommand
{
    /// <summary>
    /// Gets the Recursive parameter value.
    /// </summary>
    bool Recursive { get; }
}
