/*
 * Runs Set-DistributionGroup with a MailEnabledGroupPropertySet and an optional
 * BypassSecurityGroupManagerCheck switch. The base parameters, including the property set's own
 * parameters, are added first.
 */
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet(CheckRoleWithParameters = new string[] { "BypassSecurityGroupManagerCheck" })]
internal class SetDistributionGroupCommand : SetMailRecipientBaseCommand
{
public const string CmdletName = "Set-DistributionGroup";

private bool bypassSecurityGroupManagerCheck;

	public override string Name
	{
		get { return CmdletName; }
	}

	protected override void AddPSCommandParameters(PSCommand psCommand)
	{
		base.AddPSCommandParameters(psCommand);

		// When the flag is false, the parameter is left out entirely rather than sent as false.
		if (BypassSecurityGroupManagerCheck)
		{
			psCommand.AddParameter("BypassSecurityGroupManagerCheck", true);
		}
	}

	protected override MailRecipientPropertySet CreateEmptyPropertySet()
	{
		return new MailEnabledGroupPropertySet();
	}

	// Hides the base PropertySet with the derived type. The cast holds because
	// CreateEmptyPropertySet returns a MailEnabledGroupPropertySet.
	public MailEnabledGroupPropertySet PropertySet
	{
		get { return (MailEnabledGroupPropertySet)base.PropertySet; }
	}

	public bool BypassSecurityGroupManagerCheck
	{
		get { return bypassSecurityGroupManagerCheck; }
		set { bypassSecurityGroupManagerCheck = value; }
	}
}
