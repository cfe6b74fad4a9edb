/*
 * Implements Unlock-AdmAccount as a property change: it reuses the account property executor and
 * supplies a parameter set that already holds an AccountLockoutTime value.
 */
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Provider;

namespace Daldalio.Adaxes.PowerShellModule.Commands;

/// <summary>
/// Implements the "Unlock-AdmAccount" cmdlet.
/// </summary>
[Cmdlet(VerbsCommon.Unlock, "AdmAccount", SupportsShouldProcess = true)]
public class UnlockAdmAccountCommand : SetAdmObjectPropertiesBaseCommand
{
    /// <inheritdoc />
    protected override CommandExecutor CreateExecutor()
    {
        return new SetAdmAccountPropertiesCommandExecutor(this);
    }

    /// <inheritdoc />
    protected override PropertyParameterSet CreateDynamicParameters()
    {
        // The constructor records AccountLockoutTime as DateTime.MinValue, so it counts as set
        // before any user parameters are bound.
        return new UnlockAdmAccountParameterSet();
    }
}
