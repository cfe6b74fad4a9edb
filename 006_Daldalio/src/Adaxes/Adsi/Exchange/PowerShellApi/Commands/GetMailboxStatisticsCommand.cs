/*
 * Runs Get-MailboxStatistics for one identity, optionally against the archive mailbox. The base
 * builds the identity parameters, this class adds the Archive switch, and the result is read into
 * the MailboxStatisticsPropertySet that CreateEmptyPropertySet supplies. Archive must be set
 * before the command is run.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Utils;
using PSPropertySet = Daldalio.Adaxes.Adsi.PowerShell.PSPropertySet;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class GetMailboxStatisticsCommand : GetIdentityPowerShellCommand
{
    public const string CmdletName = "Get-MailboxStatistics";

    private bool archive;

    #region GetIdentityPowerShellCommand members

    public override string Name
    {
        get { return CmdletName; }
    }

    protected override PSPropertySet CreateEmptyPropertySet()
    {
        return new MailboxStatisticsPropertySet();
    }

    #endregion GetIdentityPowerShellCommand members

    protected override void AddPSCommandParameters(PSCommand psCommand)
    {
        base.AddPSCommandParameters(psCommand);

        // Archive is a switch, so it is added without a value and only when true, after the base
        // parameters.
        if (archive)
        {
            psCommand.AddParameter("Archive");
        }
    }

    #region Parameters

    public bool Archive
    {
        get { return archive; }
        set { archive = value; }
    }

    /// <summary>
    /// Casts the base's stored result to the type that CreateEmptyPropertySet creates.
    /// </summary>
    public MailboxStatisticsPropertySet ResultPropertySet
    {
        get { return (MailboxStatisticsPropertySet)ResultPropertySetInternal; }
    }
    #endregion Parameters
}
