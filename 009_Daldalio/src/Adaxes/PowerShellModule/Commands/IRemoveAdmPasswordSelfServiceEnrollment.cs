namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Interface to be implemented by "Remove-AdmPasswordSelfServiceEnrollment" cmdlet.
/// </summary>
interface IRemoveAdmPasswordSelfServiceEnrollment : IIdentityCommand
{
    /// <summary>
    /// Gets the PassThru parameter value.
    /// </summary>
    bool PassThru { get; }
}
