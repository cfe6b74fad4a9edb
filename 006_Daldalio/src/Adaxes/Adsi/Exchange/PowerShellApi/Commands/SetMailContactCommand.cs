/*
 * Runs Set-MailContact with a MailEnabledPersonPropertySet. Its PropertySet hides the base
 * property and casts to that type, which holds because CreateEmptyPropertySet builds one.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class SetMailContactCommand : SetMailRecipientBaseCommand
{
public const string CmdletName = "Set-MailContact";

	public override string Name
	{
		get { return CmdletName; }
	}

	protected override MailRecipientPropertySet CreateEmptyPropertySet()
	{
		return new MailEnabledPersonPropertySet();
	}

	public MailEnabledPersonPropertySet PropertySet
	{
		get { return (MailEnabledPersonPropertySet)base.PropertySet; }
	}
}
