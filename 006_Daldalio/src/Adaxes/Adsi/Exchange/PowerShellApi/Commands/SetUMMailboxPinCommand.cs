/*
 * Runs Set-UMMailboxPin on IdentityPowerShellCommand directly, with no property set. Pin is sent
 * only when non-empty, and any results are ignored.
 */
using System.Collections.Generic;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class SetUMMailboxPinCommand : IdentityPowerShellCommand
{
public const string CmdletName = "Set-UMMailboxPin";

private string pin;
private bool pinExpired;

	public override string Name
	{
		get { return CmdletName; }
	}

	public override void ProcessResult(IList<PSObject> results)
	{
	}

	protected override void AddPSCommandParameters(PSCommand psCommand)
	{
		base.AddPSCommandParameters(psCommand);

		if (!string.IsNullOrEmpty(pin))
		{
			psCommand.AddParameter("Pin", pin);
		}

		// PinExpired is sent on every run, even when false, so the cmdlet always receives an
		// explicit value.
		psCommand.AddParameter("PinExpired", pinExpired);
	}

	public string Pin
	{
		get { return pin; }
		set { pin = value; }
	}

	public bool PinExpired
	{
		get { return pinExpired; }
		set { pinExpired = value; }
	}
}
