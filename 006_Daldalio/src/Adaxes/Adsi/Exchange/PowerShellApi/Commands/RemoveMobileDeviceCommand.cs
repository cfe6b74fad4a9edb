/*
 * Removes a mobile device by identity with confirmation off, under one of two cmdlet names chosen
 * when the object is constructed; results are ignored.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    [ExchangeOnlineCmdlet]
    internal class RemoveMobileDeviceCommand : IdentityPowerShellCommand
    {
        public RemoveMobileDeviceCommand(bool useLegacyCmd)
        {
            this.useLegacyCmd = useLegacyCmd;
        }

        /// <summary>
        /// useLegacyCmd is readonly, so an instance always reports the same name:
        /// Remove-ActiveSyncDevice when true, Remove-MobileDevice when false.
        /// </summary>
        public override string Name => useLegacyCmd ? LegacyCmdletName : CmdletName;

        public const string LegacyCmdletName = "Remove-ActiveSyncDevice";
        public const string CmdletName = "Remove-MobileDevice";

        private readonly bool useLegacyCmd;

        protected override void AddPSCommandParameters(System.Management.Automation.PSCommand psCommand)
        {
            base.AddPSCommandParameters(psCommand);
            psCommand.AddParameter("Confirm", false);
        }

        public override void ProcessResult(System.Collections.Generic.IList<System.Management.Automation.PSObject> results)
        {
            // noop
        }
    }
}
