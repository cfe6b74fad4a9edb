/*
 * Issues Remove-MoveRequest for the base command's identity with Confirm set to false;
 * ProcessResult ignores whatever the cmdlet returns.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    [ExchangeOnlineCmdlet]
    internal class RemoveMoveRequestCommand : IdentityPowerShellCommand
    {
        public const string CmdletName = @"Remove-MoveRequest";

        public override string Name
        {
            get { return CmdletName; }
        }

        public override void ProcessResult(System.Collections.Generic.IList<System.Management.Automation.PSObject> results)
        {
            // noop
        }

        protected override void AddPSCommandParameters(System.Management.Automation.PSCommand psCommand)
        {
            // Base parameters come first, and Confirm is appended after them.
            base.AddPSCommandParameters(psCommand);
            psCommand.AddParameter("Confirm", false);
        }
    }
}
