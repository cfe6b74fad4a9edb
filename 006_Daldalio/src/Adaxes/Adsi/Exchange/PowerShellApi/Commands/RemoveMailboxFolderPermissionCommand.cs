/*
 * Issues Remove-MailboxFolderPermission with the base command's parameters for a
 * MailboxFolderPermissionPropertySet, with confirmation turned off.
 */
using System;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    [ExchangeOnlineCmdlet]
    internal class RemoveMailboxFolderPermissionCommand : SetIdentityPowerShellCommand<MailboxFolderPermissionPropertySet>
    {
        public const string CmdletName = @"Remove-MailboxFolderPermission";

        public override string Name
        {
            get
            {
                return CmdletName;
            }
        }

        protected override MailboxFolderPermissionPropertySet CreateEmptyPropertySet()
        {
            return new MailboxFolderPermissionPropertySet();
        }

        protected override void AddPSCommandParameters(System.Management.Automation.PSCommand psCommand)
        {
            // Checked before the base call, so a null command fails here with an
            // ArgumentNullException naming psCommand.
            if (psCommand == null)
            {
                throw new ArgumentNullException("psCommand");
            }

            base.AddPSCommandParameters(psCommand);

            psCommand.AddParameter("Confirm", false);
        }
    }
}
