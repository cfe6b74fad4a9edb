using System;
using Daldalio.Adaxes.PowerShellModule.Directory;

namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Implements metadata that defines a "Search-AdmAccount"
/// cmdlet.
/// </summary>
interface ISearchAdmAccountCommand : IBaseCommand
{
    /// <summary>
    /// Gets a value indicating whether the AccountDisabled parameter has been set.
    /// </summary>
    bool AccountDisabled { get; }
    /// <summary>
    /// Like AccountDisabled, each bool below reports whether the switch of that name was set.
    /// DateTime and TimeSpan carry the values that the time-based switches compare against.
    /// </summary>
    bool AccountExpired { get; }
    bool AccountExpiring { get; }
    bool AccountInactive { get; }
    bool ComputersOnly { get; }
    /// <summary>
    /// The property name matches its type name, so code inside implementers may need to qualify
    /// System.DateTime.
    /// </summary>
    DateTime DateTime { get; }
    bool LockedOut { get; }
    bool PasswordExpired { get; }
    bool PasswordNeverExpires { get; }
    /// <summary>
    /// The property name matches its type name, so code inside implementers may need to qualify
    /// System.TimeSpan.
    /// </summary>
    TimeSpan TimeSpan { get; }
    bool UsersOnly { get; }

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
