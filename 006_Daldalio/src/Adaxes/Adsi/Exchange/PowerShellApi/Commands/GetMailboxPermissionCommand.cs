/*
 * Runs Get-MailboxPermission through the generic permission command, with
 * CreateEmptyAcePropertySet supplying MailboxAcePropertySet as the entry type for the returned
 * permission entries.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	[ExchangeOnlineCmdlet]
	internal class GetMailboxPermissionCommand : GetPermissionCommand<MailboxAcePropertySet>
	{
		public const string CmdletName = "Get-MailboxPermission";

		#region IPSCommand Members

		public override string Name
		{
			get { return CmdletName; }
		}

		protected override MailboxAcePropertySet CreateEmptyAcePropertySet()
		{
			return new MailboxAcePropertySet();
		}

		#endregion
	}
}
