/*
 * Runs Set-RemoteMailbox with a RemoteMailboxPropertySet. After the base parameters, it adds Type
 * only when MailboxType is non-empty.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

internal class SetRemoteMailboxCommand : SetMailRecipientBaseCommand
{
private string type;

	public override string Name
	{
		get { return "Set-RemoteMailbox"; }
	}

	protected override MailRecipientPropertySet CreateEmptyPropertySet()
	{
		return new RemoteMailboxPropertySet();
	}

	protected override void AddPSCommandParameters(PSCommand psCommand)
	{
		base.AddPSCommandParameters(psCommand);

		if (!string.IsNullOrEmpty(type))
		{
			psCommand.AddParameter("Type", type);
		}
	}

	public string MailboxType
	{
		get { return type; }
		set { type = value; }
	}
}
