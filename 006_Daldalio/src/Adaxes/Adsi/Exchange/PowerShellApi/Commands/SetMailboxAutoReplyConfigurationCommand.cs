/*
 * Runs Set-MailboxAutoReplyConfiguration for an identity, passing the parameters of a
 * MailboxAutoReplyConfigurationPropertySet that the base class creates on first use.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class SetMailboxAutoReplyConfigurationCommand : SetIdentityPowerShellCommand<MailboxAutoReplyConfigurationPropertySet>
{
public const string CmdletName = "Set-MailboxAutoReplyConfiguration";

	public override string Name
	{
		get { return CmdletName; }
	}

	protected override MailboxAutoReplyConfigurationPropertySet CreateEmptyPropertySet()
	{
		return new MailboxAutoReplyConfigurationPropertySet();
	}
}
