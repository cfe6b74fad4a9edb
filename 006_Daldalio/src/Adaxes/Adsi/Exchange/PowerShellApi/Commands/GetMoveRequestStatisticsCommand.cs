/*
 * Runs Get-MoveRequestStatistics for one identity, with an optional IncludeReport switch. The
 * result is read into the MoveRequestStatisticsPropertySet that CreateEmptyPropertySet supplies,
 * and Result exposes it typed. IncludeReport must be set before the command runs.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Utils;
using PSPropertySet = Daldalio.Adaxes.Adsi.PowerShell.PSPropertySet;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class GetMoveRequestStatisticsCommand : GetIdentityPowerShellCommand
{
    public const string CmdletName = "Get-MoveRequestStatistics";

    bool includeReport;

    public override string Name
    {
        get { return CmdletName; }
    }

    protected override PSPropertySet CreateEmptyPropertySet()
    {
        return new MoveRequestStatisticsPropertySet();
    }

    protected override void AddPSCommandParameters(PSCommand psCommand)
    {
        base.AddPSCommandParameters(psCommand);

        if (includeReport)
        {
            // The switch is added without a value and only when IncludeReport is true, after the
            // base parameters.
            psCommand.AddParameter("IncludeReport");
        }
    }

    #region Parameters
    public MoveRequestStatisticsPropertySet Result
    {
        get { return (MoveRequestStatisticsPropertySet)ResultPropertySetInternal; }
        // Unlike the similar commands, Result also has a setter that writes straight into the
        // base's stored result.
        set { ResultPropertySetInternal = value; }
    }

    public bool IncludeReport
    {
        get { return includeReport; }
        set { includeReport = value; }
    }
    #endregion
}
