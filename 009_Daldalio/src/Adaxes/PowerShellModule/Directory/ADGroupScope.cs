namespace Daldalio.Adaxes.PowerShellModule.Directory;

/// <summary>
/// Describes the possible Active Directory group scopes.
/// </summary>
public enum ADGroupScope
{
    /// <summary>
    /// Indicates the domain local group.
    /// </summary>
    DomainLocal, // local group

    /// <summary>
    /// Indicates the global group.
    /// </summary>
    Global, // global group

    /// <summary>
    /// Indicated the universal group.
    /// </summary>
    Universal // universal group
}
