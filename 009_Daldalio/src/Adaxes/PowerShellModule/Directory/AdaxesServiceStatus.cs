namespace Daldalio.Adaxes.PowerShellModule.Directory;

/// <summary>
/// Describes the possible Adaxes service status.
/// </summary>
public enum AdaxesServiceStatus
{
    /// <summary>
    /// The status of 'Unavailable'.
    /// </summary>
    Unavailable,

    /// <summary>
    /// The status of 'Initializing'.
    /// </summary>
    Initializing,

    /// <summary>
    /// The status of 'Available'.
    /// </summary>
    Available,

    /// <summary>
    /// The status of 'ShuttingDown' which means that the service is in a stopping process.
    /// </summary>
    ShuttingDown,

    /// <summary>
    /// The status of 'Replicating'.
    /// </summary>
    Replicating,

    /// <summary>
    /// The status of 'WaitingAuthorization'.
    /// </summary>
    WaitingAuthorization,
}
