/*
 * Runs Set-MailUser with the same MailEnabledPersonPropertySet as Set-MailContact. PropertySet
 * hides the base property and casts to the type that CreateEmptyPropertySet builds.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class SetMailUserCommand : SetMailRecipientBaseCommand
{
public const string CmdletName = "Set-MailUser";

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
