/*
 * Gives the SetIdentityPowerShellCommand base the folder-permission cmdlet name and an empty
 * MailboxFolderPermissionPropertySet; the base command supplies the identity handling.
 */
using System.DirectoryServices;

using ADO = Daldalio.Adaxes.Adsi;
using MoBop = Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	/// <summary>
	/// Adds mailbox folder permissions; usable against the cloud service.
	/// </summary>
	[
		ExchangeOnlineCmdlet
	]
	internal class AddMailboxFolderPermissionCommand :
		SetIdentityPowerShellCommand<MailboxFolderPermissionPropertySet>
	{
		public const string CmdletName = "Add-MailboxFolderPermission";

		public override string Name
		{
			get { return CmdletName; }
		}

		/// <summary>
		/// Each call builds a new set, so two sets never share stored values.
		/// </summary>
		protected override MailboxFolderPermissionPropertySet CreateEmptyPropertySet()
		{
			return new MailboxFolderPermissionPropertySet();
		}
	}
}
