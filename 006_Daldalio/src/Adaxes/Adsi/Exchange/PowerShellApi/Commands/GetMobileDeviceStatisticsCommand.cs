/*
 * Runs Get-MobileDeviceStatistics for a mailbox fixed at construction and can target a chosen
 * domain controller. Results are read into MobileDeviceStatisticsPropertySet, and DomainController
 * must be set before the parameters are built.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class GetMobileDeviceStatisticsCommand : GetPowerShellCommand<MobileDeviceStatisticsPropertySet>
{
    public const string CmdletName = "Get-MobileDeviceStatistics";

    private readonly string mailbox;
    private string domainController;

    public GetMobileDeviceStatisticsCommand(string mailbox)
    {
        this.mailbox = mailbox;
    }

    public override string Name
    {
        get { return CmdletName; }
    }

    #region Parameters

    public string DomainController
    {
        get { return domainController; }
        set { domainController = value; }
    }

    #endregion

    protected override void AddPSCommandParameters(PSCommand psCommand)
    {
        // Mailbox is always sent, even when it is null.
        psCommand.AddParameter("Mailbox", mailbox);

        // A null or empty domain controller omits the parameter entirely, so the cmdlet picks its
        // own.
        if (!string.IsNullOrEmpty(domainController))
        {
            psCommand.AddParameter("DomainController", domainController);
        }
    }
}
