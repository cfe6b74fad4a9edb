using System.Collections.Generic;

namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Includes metadata that defines a "Get-AdmRootDse" cmdlet.
/// </summary>
interface IGetAdmRootDseCommand : IBaseCommand
{
    /// <summary>
    /// Gets the Properties parameter value.
    /// </summary>
    IList<string> Properties { get; }
}
