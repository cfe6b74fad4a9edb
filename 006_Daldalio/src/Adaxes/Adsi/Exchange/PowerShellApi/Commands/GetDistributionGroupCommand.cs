/*
 * Names the Get-DistributionGroup cmdlet; parameters and MailEnabledGroupPropertySet results are
 * handled by GetMailParametersCommandBase.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	[ExchangeOnlineCmdlet]
	internal class GetDistributionGroupCommand : GetMailParametersCommandBase<MailEnabledGroupPropertySet>
	{
		public const string CmdletName = "Get-DistributionGroup";

		public override string Name
		{
			get { return CmdletName; }
		}
	}
}
