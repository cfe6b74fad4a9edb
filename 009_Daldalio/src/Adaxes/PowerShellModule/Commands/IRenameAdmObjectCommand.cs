namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Defines metadata of the "Rename-AdmObject" cmdlet.
/// </summary>
interface IRenameAdmObjectCommand : IIdentityCommand, IOperationReasonCommand
{
    /// <summary>
    /// Gets the NewName parameter value.
    /// </summary>
    string NewName { get; }

    /// <summary>
    /// Gets the PassThru parameter value that determines
    /// whether the cmdlet will pass information on the moved items through the
    /// pipeline.
    /// </summary>
    bool PassThru { get; }
}
