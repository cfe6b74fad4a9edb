/*
 * Supplies only the cmdlet name Remove-RecipientPermission; everything else comes from
 * ModifyRecipientPermissionCommand.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    [ExchangeOnlineCmdlet]
    internal class RemoveRecipientPermissionCommand : ModifyRecipientPermissionCommand
    {
        public const string CmdletName = "Remove-RecipientPermission";

        public override string Name
        {
            get { return CmdletName; }
        }


    }
}
