using System.Collections.Generic;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Provider;

namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Defines a base interface for "Get" cmdlets for AD objects.
/// </summary>
interface IGetAdmObjectBaseCommand : IIdentityCommand
{
    /// <summary>
    /// Gets the Filter parameter value that specifies a query string for
    /// retrieving objects.
    /// </summary>
    string Filter { get; }

    /// <summary>
    /// Gets the LdapFilter parameter value that specifies an LDAP query string for
    /// retrieving objects.
    /// </summary>
    string LdapFilter { get; }

    /// <summary>
    /// Gets the Properties parameter value that specifies the properties of the
    /// output object to retrieve from the server. 
    /// </summary>
    IList<string> Properties { get; }

    /// <summary>
    /// Gets the ResultPageSize parameter value that specifies the number of objects to
    /// include in one page/get from the directory.
    /// </summary>
    int ResultPageSize { get; }

    /// <summary>
    /// Gets the ResultSetSize parameter value that specifies the maximum number of
    /// objects which should be returned.
    /// </summary>
    int? ResultSetSize { get; }

    /// <summary>
    /// Gets the SearchBase parameter value that specifies the Distinguished Name of an
    /// Active Directory object that is the starting point of the search. For example:
    /// "OU=Sales,DC=Fabrikam,DC=Com".
    /// </summary>
    string SearchBase { get; }

    /// <summary>
    /// Gets the SearchScope parameter value that specifies the scope of an Active
    /// Directory search. Possible values for this parameter are: Base, OneLevel, Subtree.
    /// </summary>
    ADSearchScope SearchScope { get; }
}
