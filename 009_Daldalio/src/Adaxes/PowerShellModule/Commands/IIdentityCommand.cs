namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Defines a base interface for cmdlets which use the Identity parameter.
/// </summary>
interface IIdentityCommand : IBaseCommand
{
    /// <summary>
    /// Gets the Identity parameter value.
    /// </summary>
    object Identity { get; }

    /// <summary>
    /// Gets the Partition parameter value.
    /// </summary>
    string Partition { get; }
}
