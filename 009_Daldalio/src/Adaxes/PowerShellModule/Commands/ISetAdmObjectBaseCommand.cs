using System.Collections;
using Daldalio.Adaxes.PowerShellModule.Directory;

namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Defines metadata that is accessed by executors for "Set" series cmdlets.
/// </summary>
interface ISetAdmObjectBaseCommand : ISetAdmObjectPropertiesBaseCommand
{
    /// <summary>
    /// Gets the entity instance passed to the cmdlet.
    /// </summary>
    ADEntity Instance { get; }

    /// <summary>
    /// Gets the Add parameter value.
    /// </summary>
    Hashtable Add { get; }

    /// <summary>
    /// Gets the Clear parameter value.
    /// </summary>
    string[] Clear { get; }

    /// <summary>
    /// Gets the Replace parameter value.
    /// </summary>
    Hashtable Replace { get; }

    /// <summary>
    /// Gets the Remove parameter value.
    /// </summary>
    Hashtable Remove { get; }
}
