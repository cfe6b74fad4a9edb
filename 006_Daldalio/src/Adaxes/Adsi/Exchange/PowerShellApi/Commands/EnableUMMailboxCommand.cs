/*
 * Builds Enable-UMMailbox on the identity command. UMMailboxPolicy and PinExpired are always sent,
 * while Extensions, Pin and SipResourceIdentifier are optional. No Confirm parameter is added, and
 * output is discarded.
 */
using PSObject = System.Management.Automation.PSObject;
using System.Collections.Generic;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class EnableUMMailboxCommand : IdentityPowerShellCommand
    {
        #region IPSCommand Members

        public override string Name
        {
            get { return "Enable-UMMailbox"; }
        }

        public override void ProcessResult(IList<PSObject> results)
        {
        }

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {
            base.AddPSCommandParameters(psCommand);

	        // This is added without a null check, so an unset policy is passed as null.
	        psCommand.AddParameter("UMMailboxPolicy", umMailboxPolicy);

            // Extensions is checked only for null, so an empty array is still sent as the
            // parameter.
            if (extensions != null)
		        psCommand.AddParameter("Extensions", extensions);

            // A null or empty Pin is omitted.
            if (!string.IsNullOrEmpty(pin))
            	psCommand.AddParameter("Pin", pin);

	        // PinExpired is always explicit: with the default false the call carries PinExpired
	        // set to false rather than omitting it.
	        psCommand.AddParameter("PinExpired", this.PinExpired);

            // Omitted when it is null or empty, as Pin is.
            if (!string.IsNullOrEmpty(sipResourceIdentifier))
		        psCommand.AddParameter("SipResourceIdentifier", sipResourceIdentifier);
        }

        #endregion

        private string umMailboxPolicy;

        public string UMMailboxPolicy
        {
            get { return umMailboxPolicy; }
            set { umMailboxPolicy = value; }
        }

        private string[] extensions;

        public string[] Extensions
        {
            get { return extensions; }
            set { extensions = value; }
        }

        private string pin;

        public string Pin
        {
            get { return pin; }
            set { pin = value; }
        }

        private bool pinExpired;

        public bool PinExpired
        {
            get { return pinExpired; }
            set { pinExpired = value; }
        }

        private string sipResourceIdentifier;

        public string SipResourceIdentifier
        {
            get { return sipResourceIdentifier; }
            set { sipResourceIdentifier = value; }
        }
    }
}
