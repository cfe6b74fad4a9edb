/*
 * Runs Set-MailboxFolderPermission for an identity, sending the parameters of a
 * MailboxFolderPermissionPropertySet that the base class creates on first access.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class SetMailboxFolderPermissionCommand : SetIdentityPowerShellCommand<MailboxFolderPermissionPropertySet>
{
public const string CmdletName = "Set-MailboxFolderPermission";

	public override string Name
	{
		get { return CmdletName; }
	}

	protected override MailboxFolderPermissionPropertySet CreateEmptyPropertySet()
	{
		return new MailboxFolderPermissionPropertySet();
	}
}
