using System.Collections.Generic;
using Daldalio.Adaxes.PowerShellModule.Commands;

namespace Daldalio.Adaxes.PowerShellModule.Directory.Filter;

/// <summary>
/// What a search filter tree needs to become an LDAP filter: the property descriptors of the
/// searched object type, the cmdlet that searches and its connection.
/// </summary>
class BuildLdapFilterContext
{
    public BuildLdapFilterContext(IDictionary<string, ADPropertyDescriptor> properties,
        IPowerShellCommand command, AdsConnection connection)
    {
        Properties = properties;
        Command = command;
        Connection = connection;
    }

    public IDictionary<string, ADPropertyDescriptor> Properties { get; }

    public IPowerShellCommand Command { get; }

    public AdsConnection Connection { get; }
}
