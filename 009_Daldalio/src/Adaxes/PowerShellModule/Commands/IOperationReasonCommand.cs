namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Defines a base interface for "operational cmdlets" (cmdlets which modify Active Directory objects).
/// </summary>
interface IOperationReasonCommand : IBaseCommand
{
    /// <summary>
    /// Gets the Reason parameter value.
    /// </summary>
    string Reason { get; }

    /// <summary>
    /// Gets the ReasonLabel parameter value.
    /// </summary>
    string ReasonLabel { get; }
}
