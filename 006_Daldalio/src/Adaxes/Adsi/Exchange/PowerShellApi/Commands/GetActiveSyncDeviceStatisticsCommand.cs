/*
 * Runs Get-ActiveSyncDeviceStatistics for the mailbox fixed at construction, with results typed as
 * MobileDeviceStatisticsPropertySet.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	internal class GetActiveSyncDeviceStatisticsCommand : GetPowerShellCommand<MobileDeviceStatisticsPropertySet>
	{
		public const string CmdletName = "Get-ActiveSyncDeviceStatistics";

		public GetActiveSyncDeviceStatisticsCommand(string mailbox)
		{
			this.mailbox = mailbox;
		}

		#region GetPSCommand Members

		public override string Name
		{
			get { return CmdletName; }
		}

		protected override void AddPSCommandParameters(PSCommand psCommand)
		{
			// Mailbox is always sent and cannot change after construction. DomainController is
			// added only when it is non-empty, and no base parameters are added here.
			psCommand.AddParameter("Mailbox", mailbox);
			if (!string.IsNullOrEmpty(domainController))
				psCommand.AddParameter("DomainController", domainController);
		}

		#endregion

		private string domainController;
		public string DomainController
		{
			get { return domainController; }
			set
			{
				domainController = value;
			}
		}

		private readonly string mailbox;
	}
}
