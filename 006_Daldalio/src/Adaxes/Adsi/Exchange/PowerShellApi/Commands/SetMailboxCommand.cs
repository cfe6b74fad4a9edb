/*
 * Runs Set-Mailbox with a MailboxPropertySet plus three optional extras set through properties:
 * the Force and PublicFolder switches and a Type value taken from MailboxType. Base parameters are
 * added first, then each extra only when it is set.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;

[ExchangeOnlineCmdlet]
internal class SetMailboxCommand : SetMailRecipientBaseCommand
{
public const string CmdletName = "Set-Mailbox";

private bool force;
private bool publicFolder;
private string type;

	public override string Name
	{
		get { return CmdletName; }
	}

	protected override void AddPSCommandParameters(PSCommand psCommand)
	{
		base.AddPSCommandParameters(psCommand);

		if (force)
		{
			psCommand.AddParameter("Force");
		}

		if (publicFolder)
		{
			psCommand.AddParameter("PublicFolder");
		}

		if (!string.IsNullOrEmpty(type))
		{
			// A null or empty MailboxType sends no Type parameter. The MailboxTypes constants
			// below list four values, but any string is passed through unchecked.
			psCommand.AddParameter("Type", type);
		}
	}

	protected override MailRecipientPropertySet CreateEmptyPropertySet()
	{
		return new MailboxPropertySet();
	}

	public bool Force
	{
		get { return force; }
		set { force = value; }
	}

	public bool PublicFolder
	{
		get { return publicFolder; }
		set { publicFolder = value; }
	}

	public string MailboxType
	{
		get { return type; }
		set { type = value; }
	}

	public MailboxPropertySet PropertySet
	{
		get { return (MailboxPropertySet)base.PropertySet; }
	}

	public static class MailboxTypes
	{
		public const string Regular   = "Regular";
		public const string Shared    = "Shared";
		public const string Room      = "Room";
		public const string Equipment = "Equipment";
	}
}
