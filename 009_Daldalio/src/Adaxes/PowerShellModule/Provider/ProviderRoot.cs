namespace Daldalio.Adaxes.PowerShellModule.Provider;

/// <summary>
/// Provider root constants.
/// </summary>
enum ProviderRoot
{
    /// <summary>
    /// The numeric values are set explicitly, so stored or compared values stay fixed if members
    /// are reordered.
    /// </summary>
    Adaxes = 0,
    ActiveDirectory = 1
}
