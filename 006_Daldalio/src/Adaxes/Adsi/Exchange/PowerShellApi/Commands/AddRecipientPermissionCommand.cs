/*
 * Supplies the Add-RecipientPermission cmdlet name and overrides nothing else, so all other
 * behaviour is inherited from ModifyRecipientPermissionCommand.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	[
		ExchangeOnlineCmdlet
	]
	internal class AddRecipientPermissionCommand : ModifyRecipientPermissionCommand
	{
		public const string CmdletName = "Add-RecipientPermission";

		public override string Name
		{
			get { return CmdletName; }
		}
	}
}
