/*
 * Runs Set-UMMailbox for an identity, sending the parameters of a lazily created
 * UMMailboxPropertySet.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class SetUMMailboxCommand : SetIdentityPowerShellCommand<UMMailboxPropertySet>
{
public const string CmdletName = "Set-UMMailbox";

	public override string Name
	{
		get { return CmdletName; }
	}

	protected override UMMailboxPropertySet CreateEmptyPropertySet()
	{
		return new UMMailboxPropertySet();
	}
}
