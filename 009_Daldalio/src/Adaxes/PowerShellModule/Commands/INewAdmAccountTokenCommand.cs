using System;

namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Interface to be implemented by "New-AdmAccountToken" cmdlet.
/// </summary>
interface INewAdmAccountTokenCommand : IIdentityCommand, IOperationReasonCommand
{
    /// <summary>
    /// Gets the Name parameter value.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets the Description parameter value.
    /// </summary>
    string Description { get; }

    /// <summary>
    /// Gets the ExpiresAt parameter value.
    /// </summary>
    DateTime? ExpiresAt { get; }
}
