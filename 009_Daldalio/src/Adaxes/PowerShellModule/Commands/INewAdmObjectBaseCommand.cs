using System.Collections;
using Daldalio.Adaxes.PowerShellModule.Directory;

namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Interface to be implemented by "New" series cmdlets for creating AD objects.
/// </summary>
interface INewAdmObjectBaseCommand : IOperationReasonCommand
{
    /// <summary>
    /// Gets the AdmObject instance passed to the cmdlet.
    /// </summary>
    ADEntity Instance { get; }

    /// <summary>
    /// Gets the DynamicParameters instance passed to the cmdlet.
    /// </summary>
    NewAdmObjectBaseParameterSet DynamicParameters { get; }

    /// <summary>
    /// Gets the OtherAttributes parameter value.
    /// </summary>
    Hashtable OtherAttributes { get; }

    /// <summary>
    /// Gets the PassThru parameter value.
    /// </summary>
    bool PassThru { get; }

    /// <summary>
    /// Gets the Path parameter value.
    /// </summary>
    string Path { get; }
}
