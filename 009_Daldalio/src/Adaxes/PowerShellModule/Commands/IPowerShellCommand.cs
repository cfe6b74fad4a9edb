using Daldalio.Adaxes.PowerShellModule.Core;
using System.Management.Automation;
using System.Security;

namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Defines a base interface for PowerShell cmdlets.
/// </summary>
interface IPowerShellCommand : IPowerShellObject, IPowerShellVariableResolver
{
    /// <summary>
    /// Writes the specified object to the command output (pipeline). In contrast
    /// to the Cmdlet.WriteObject method this method does not enumerate
    /// collections, that is submits individual members to the output.
    /// </summary>
    /// <param name="sendToPipeline">
    /// The object to write to the command output pipeline.
    /// </param>
    /// <param name="enumerateCollection">
    /// Whether to enumerate the collection and send each value to the pipeline separately.
    /// </param>
    void WriteObject(object sendToPipeline, bool enumerateCollection);

    /// <summary>
    /// Writes an object to host application (usually a console or a shell interpreter).
    /// </summary>
    /// <param name="outputObject">
    /// The output to send to the host.
    /// </param>
    void WriteHost(object outputObject);

    /// <summary>
    /// Reads a password represented by a SecureString from the console.
    /// </summary>
    /// <returns>
    /// A SecureString instance with the user input.
    /// </returns>
    SecureString ReadHostPassword();
}
