/*
 * Runs Set-User for an identity, sending the parameters of a UserPropertySet created on first
 * access.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class SetUserCommand : SetIdentityPowerShellCommand<UserPropertySet>
{
public const string CmdletName = "Set-User";

	public override string Name
	{
		get { return CmdletName; }
	}

	protected override UserPropertySet CreateEmptyPropertySet()
	{
		return new UserPropertySet();
	}
}
