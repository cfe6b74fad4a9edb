/*
 * Runs Set-CASMailbox for an identity with a lazily created CasMailboxPropertySet. Its attribute
 * lists ActiveSyncAllowedDeviceIDs under CheckRoleWithParameters.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet(CheckRoleWithParameters = new string[] { "ActiveSyncAllowedDeviceIDs" })]
internal class SetCasMailboxCommand : SetIdentityPowerShellCommand<CasMailboxPropertySet>
{
public const string CmdletName = "Set-CASMailbox";

	public override string Name
	{
		get { return CmdletName; }
	}

	protected override CasMailboxPropertySet CreateEmptyPropertySet()
	{
		return new CasMailboxPropertySet();
	}
}
