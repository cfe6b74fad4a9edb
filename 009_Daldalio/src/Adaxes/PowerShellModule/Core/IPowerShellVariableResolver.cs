namespace Daldalio.Adaxes.PowerShellModule.Core;

/// <summary>
/// Defines an interface for value resolvers. In our case a value resolver could be an instance
/// of Value Processor which allows to set dynamic variables as values for cmdlet parameters
/// and override values from a configuration file with these values.
/// </summary>
interface IPowerShellVariableResolver
{
    /// <summary>
    /// Gets the value of a PowerShell variable.
    /// </summary>
    /// <param name="name">
    /// Name of the PowerShell variable.
    /// </param>
    /// <returns>
    /// Value of the matched variable or null in case the variable was not found.
    /// </returns>
    object GetVariableValue(string name);
}
