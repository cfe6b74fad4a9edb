using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Core;

namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Interface to be implemented by cmdlet classes directly which are not derived from
/// BaseCommand. Defines base cmdlet parameters and extends IPowerShellCommand so that the executors can 
/// access their features via an interface (not the class itself). This is needed due
/// to problems with inheritance and encapsulation.
/// </summary>
interface IBaseCommand : IPowerShellCommand
{
    /// <summary>
    /// Gets the Server parameter value.
    /// </summary>
    string Server { get; }

    /// <summary>
    /// Gets the Credential parameter value.
    /// </summary>
    PSCredential Credential { get; }

    /// <summary>
    /// Gets the AdaxesService parameter value.
    /// </summary>
    string AdaxesService { get; }
}
