namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Implements metadata that defines a "Get-AdmGroupMember" cmdlet.
/// </summary>
interface IGetAdmGroupMemberCommand : IIdentityCommand
{
    /// <summary>
    /// Gets the Recursive parameter value.
    /// </summary>
    bool Recursive { get; }
}
