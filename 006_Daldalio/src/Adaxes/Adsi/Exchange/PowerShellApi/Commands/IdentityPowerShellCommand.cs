/*
 * Base for commands that act on one object named by Identity. It extends the domain-controller
 * command base and adds the identity after the base parameters.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal abstract class IdentityPowerShellCommand : DomainControllerPowerShellCommand, IIdentityPowerShellCommand
{
    string identity;

    #region Parameters

    public string Identity
    {
        get { return identity; }
        set { identity = value; }
    }
    #endregion Parameters

    #region DomainControllerPowerShellCommand members

    protected override void AddPSCommandParameters(PSCommand psCommand)
    {
        base.AddPSCommandParameters(psCommand);

        // Identity is sent even when it is null or empty, and subclasses calling base get it
        // automatically.
        psCommand.AddParameter("Identity", identity);
    }

    #endregion DomainControllerPowerShellCommand members
}
