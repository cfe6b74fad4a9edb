using System.Collections.Generic;
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    /// <summary>
    /// Command for cmdlet Clear-MobileDevice.
    /// http://technet.microsoft.com/en-us/library/bb125097.aspx
    /// 
    /// Parameters
    ///  Identity
    ///  Cancel
    ///  AccountOnly
    /// </summary>
    [ExchangeOnlineCmdletAttribute]
    class ClearMobileDeviceCommand : IdentityPowerShellCommand
    {
        /// <summary>
        /// The older cmdlet name, used when the instance is built with useLegacyCmd.
        /// </summary>
        public const string LegacyCmdletName = "Clear-ActiveSyncDevice";
        public const string CmdletName = "Clear-MobileDevice";

        private readonly bool useLegacyCmd;

        private bool cancel = false;
        private bool accountOnly = false;

        /// <summary>
        /// Initializes new instance of ClearMobileDeviceCommand class
        /// </summary>
        public ClearMobileDeviceCommand(bool useLegacyCmd)
        {
            this.useLegacyCmd = useLegacyCmd;
        }

        /// <summary>
        /// Name of the cmd-let
        /// </summary>
        public override string Name
        {
            get
            {
                if (useLegacyCmd)
                {
                    return LegacyCmdletName;
                }
                return CmdletName;
            }
        }

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {
            base.AddPSCommandParameters(psCommand);

            // Cancel and AccountOnly are switch parameters and are sent only when set.
            if (cancel)
            {
                psCommand.AddParameter("Cancel");
            }

            if (accountOnly)
            {
                psCommand.AddParameter("AccountOnly");
            }

            // Confirmation is never required.
            // This allows to use the command in Powershell and parse results
            // without 'Are you sure' question. 
            // Otherwise PS command will block execution with 'Are you sure' question.
            psCommand.AddParameter("Confirm", false);
        }

        /// <summary>
        /// Processes Powershell command execution results.
        /// </summary>
        /// <param name="results">List of Adaxes objects created from 
        /// Powershell results.</param>
        public override void ProcessResult(IList<PSObject> results)
        {
            // The results are not checked;
            // the command is assumed to be successful.
        }

        /// <summary>
        /// When true, the Cancel switch is sent with the command.
        /// </summary>
        public bool Cancel
        {
            get { return cancel; }
            set { cancel = value; }
        }

        /// <summary>
        /// When true, the AccountOnly switch is sent with the command.
        /// </summary>
        public bool AccountOnly
        {
            get { return accountOnly; }
            set { accountOnly = value; }
        }
    }
}
