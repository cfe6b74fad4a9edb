namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Defines metadata that is accessed by executors for "Set" series cmdlets.
/// </summary>
interface ISetAdmObjectPropertiesBaseCommand : IIdentityCommand, IOperationReasonCommand
{
    /// <summary>
    /// Gets the DynamicParameters instance passed to the cmdlet.
    /// </summary>
    PropertyParameterSet DynamicParameters { get; }

    /// <summary>
    /// Gets the PassThru parameter value.
    /// </summary>
    bool PassThru { get; }
}
