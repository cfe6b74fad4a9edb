/*
 * Runs Set-UnifiedGroup with a UnifiedGroupPropertySet. PropertySet hides the base property and
 * casts to the type that CreateEmptyPropertySet guarantees.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class SetUnifiedGroupCommand : SetMailRecipientBaseCommand
{
public const string CmdletName = "Set-UnifiedGroup";

	public override string Name
	{
		get { return CmdletName; }
	}

	protected override MailRecipientPropertySet CreateEmptyPropertySet()
	{
		return new UnifiedGroupPropertySet();
	}

	public UnifiedGroupPropertySet PropertySet
	{
		get { return (UnifiedGroupPropertySet)base.PropertySet; }
	}
}
