namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Includes metadata that defines a "Get-AdmPrincipalGroupMembership" cmdlet.
/// </summary>
interface IGetAdmPrincipalGroupMembershipCommand : IIdentityCommand
{
    /// <summary>
    /// Specifies whether to look up the group membership recursively.
    /// </summary>
    bool Recursive { get; }

    /// <summary>
    /// Gets the ResourceContextServer parameter value.
    /// </summary>
    string ResourceContextServer { get; }
}
