namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Interface to be implemented by "Move-AdmObject" cmdlet.
/// </summary>
interface IMoveAdmObjectCommand : IIdentityCommand, IOperationReasonCommand
{
    /// <summary>
    /// Gets the TargetPath parameter value that specifies the Distinguished Name
    /// of the container to move the objects to.
    /// </summary>
    string TargetPath { get; }

    /// <summary>
    /// Gets the TargetServer parameter value.
    /// </summary>
    string TargetServer { get; }

    /// <summary>
    /// Gets the PassThru parameter value that determines
    /// whether the cmdlet will pass information on the moved items through the
    /// pipeline.
    /// </summary>
    bool PassThru { get; }
}
