/*
 * Fixes the property set type to MailRecipientPropertySet for the mail-recipient Set- commands.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal abstract class SetMailRecipientBaseCommand : SetIdentityPowerShellCommand<MailRecipientPropertySet>
{
}
