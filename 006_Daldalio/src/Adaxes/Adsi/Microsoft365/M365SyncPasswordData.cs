namespace Daldalio.Adaxes.Adsi.Microsoft365;

/// <summary>
/// Contains required information about sync password data.
/// </summary>
internal class M365SyncPasswordData
{
    /// <summary>
    /// Tenant of source user object.
    /// </summary>
    public required M365Tenant Tenant { get; init; }

    /// <summary>
    /// Object's id in Active directory Forest.
    /// </summary>
    public required string ObjectId { get; init; }
}
