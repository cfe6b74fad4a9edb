using System.Security.AccessControl;
using Daldalio.Adaxes.PowerShellModule.Core;

namespace Daldalio.Adaxes.PowerShellModule.Provider;

/// <summary>
/// Wrapper interface of the AdaxesProvider class.
/// </summary>
interface IPowerShellProvider : IPowerShellObject
{
    /// <summary>
    /// Gets the path format.
    /// </summary>
    PathFormat PathFormat { get; }

    /// <summary>
    /// Should the provider ignore read-only mode of the AD objects and perform actions?
    /// </summary>
    bool Force { get; }

    /// <summary>
    /// Gets the child name from the specified path.
    /// </summary>
    string GetChildName(string childPath);

    /// <summary>
    /// Writes an AD object to the command output.
    /// </summary>
    void WriteItemObject(object item, string path, bool isContainer);

    /// <summary>
    /// Passes a security descriptor object to the command output.
    /// </summary>
    void WriteSecurityDescriptorObject(ObjectSecurity securityDescriptor, string path);
}
