/*
 * Issues Remove-MailboxPermission for a MailboxAcePropertySet, adding Confirm set to false after
 * the base command's parameters so the cmdlet runs without prompting.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    [ExchangeOnlineCmdlet]
    internal class RemoveMailboxPermissionCommand : SetIdentityPowerShellCommand<MailboxAcePropertySet>
    {
        public const string CmdletName = "Remove-MailboxPermission";

        public override string Name
        {
            get
            {
                return CmdletName;
            }
        }

        protected override void AddPSCommandParameters(System.Management.Automation.PSCommand psCommand)
        {
            base.AddPSCommandParameters(psCommand);
            psCommand.AddParameter("Confirm", false);
        }

        /// <summary>
        /// Supplies the property set type the base command works with; each call returns a new
        /// empty instance.
        /// </summary>
        protected override MailboxAcePropertySet CreateEmptyPropertySet()
        {
            return new MailboxAcePropertySet();
        }
    }
}
