using System.Collections.Generic;

namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Defines metadata that defines a "Set-AdmPrincipalGroupMembership" cmdlet.
/// </summary>
interface ISetAdmPrincipalGroupMembershipCommand : IIdentityCommand, IOperationReasonCommand
{
    /// <summary>
    /// Gets the MemberOf parameter value.
    /// </summary>
    IList<object> MemberOf { get; }

    /// <summary>
    /// Gets the PassThru parameter value.
    /// </summary>
    bool PassThru { get; }
}
