/*
 * Runs Get-Mailbox through the mail parameters base with MailboxPropertySet results, adding the
 * PublicFolder switch when that flag is true.
 */
using System;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	[ExchangeOnlineCmdlet]
	internal class GetMailboxParametersCommand : GetMailParametersCommandBase<MailboxPropertySet>
	{
		public const string CmdletName = "Get-Mailbox";
		private bool publicFolder;

		public override string Name
		{
			get { return CmdletName; }
		}

		protected override void AddPSCommandParameters(PSCommand psCommand)
		{
		    // Rejects a null command before the base adds its parameters.
		    if (psCommand == null)
		    {
		        throw new ArgumentNullException("psCommand");
		    }

		    base.AddPSCommandParameters(psCommand);

            // False omits the switch entirely rather than sending PublicFolder as false.
            if (publicFolder)
                psCommand.AddParameter("PublicFolder");
		}

		public bool PublicFolder
		{
			get { return publicFolder; }
			set { publicFolder = value; }
		}
	}
}
