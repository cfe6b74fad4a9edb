/*
 * Names the Get-MailboxFolderPermission cmdlet; the selection parameters come from
 * GetExchangeObjectCommand, and results are MailboxFolderPermissionPropertySet.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	[ExchangeOnlineCmdlet]
	internal class GetMailboxFolderPermissionCommand : GetExchangeObjectCommand<MailboxFolderPermissionPropertySet>
	{
		public const string CmdletName = "Get-MailboxFolderPermission";

		#region IPSCommand Members

		public override string Name
		{
			get { return CmdletName; }
		}

		#endregion
	}
}
