namespace Daldalio.Adaxes.PowerShellModule.Directory;

/// <summary>
/// Describes the possible Adaxes managed domain status.
/// </summary>
public enum ADManagedDomainStatus
{
    /// <summary>
    /// Managed domain status which is 'Inactive'.
    /// </summary>
    Inactive,

    /// <summary>
    /// Managed domain status which is 'Unregistered'.
    /// </summary>
    Unregistered,

    /// <summary>
    /// Managed domain status which is 'Operating'.
    /// </summary>
    Operating,
}
