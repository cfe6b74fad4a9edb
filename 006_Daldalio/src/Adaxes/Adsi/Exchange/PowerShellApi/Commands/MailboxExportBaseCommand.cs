/*
 * Base for mailbox export commands that only adds an optional DomainController parameter.
 * DomainController must be set before the parameters are built.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal abstract class MailboxExportBaseCommand : PowerShellCommand
{
    string domainController;

    protected override void AddPSCommandParameters(PSCommand psCommand)
    {
        // A null or empty value omits the parameter, and this override does not call the base
        // method.
        if (!string.IsNullOrEmpty(domainController))
        {
            psCommand.AddParameter("DomainController", domainController);
        }
    }

    #region Properties

    public string DomainController
    {
        get { return domainController; }
        set { domainController = value; }
    }

    #endregion Properties
}
