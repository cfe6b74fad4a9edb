using System;
using Daldalio.Adaxes.PowerShellModule.Directory;

namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Represents a parameter set for "Unlock-AdmAccount" that helps to recognize what parameters were specified by the user.
/// In the PowerShell there is no other way to determine whether a parameter is explicitly set. A parameter
/// that is not passed by the user has a default value like 0, false and null, which cannot be distinguished
/// from an explicitly specified parameter.
/// </summary>
public class UnlockAdmAccountParameterSet : PropertyParameterSet
{
    /// <summary>
    /// Initializes a new instance of the <see cref="UnlockAdmAccountParameterSet"/> class.
    /// </summary>
    public UnlockAdmAccountParameterSet()
    {
        // Recorded up front so that every invocation writes AccountLockoutTime, even when the
        // caller passes no parameters. DateTime.MinValue is the value sent to unlock the account.
        SetPropertyValue("AccountLockoutTime", DateTime.MinValue);
    }
}
