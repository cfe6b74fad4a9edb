/*
 * Exposes a mailbox PIN's LockedOut flag as a bool, read through GetValueAsBoolean with false as
 * the fallback argument.
 */
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class UMMailboxPinPropertySet : PSPropertySet
{
private const string LockedOutName = "LockedOut";

	public UMMailboxPinPropertySet()
	{
		Properties.Add(LockedOutName, new PSProperty(LockedOutName));
	}

	public bool LockedOut
	{
		get { return Properties[LockedOutName].GetValueAsBoolean(false); }
		set { Properties[LockedOutName].Value = value; }
	}
}
