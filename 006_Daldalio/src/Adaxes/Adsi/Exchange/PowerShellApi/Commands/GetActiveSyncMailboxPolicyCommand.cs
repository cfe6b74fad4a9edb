/*
 * Runs Get-ActiveSyncMailboxPolicy, with the optional Identity from the configuration object base
 * and results typed as ActiveSyncMailboxPolicyPropertySet.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	[ExchangeOnlineCmdlet]
	internal class GetActiveSyncMailboxPolicyCommand : GetConfigurationObjectCommandBase<ActiveSyncMailboxPolicyPropertySet>
	{
		public const string CmdletName = "Get-ActiveSyncMailboxPolicy";

		#region IPSCommand Members

		public override string Name
		{
			get { return CmdletName; }
		}

		#endregion
	}
}
