/*
 * Shared base for the Enable-* mail commands: after the identity parameters it adds Alias when it
 * is set and always adds Confirm set to false, and it discards the cmdlet output.
 */
using PSObject = System.Management.Automation.PSObject;
using System.Collections.Generic;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal abstract class EnableMailCommandBase : IdentityPowerShellCommand
    {
        #region IPSCommand Members

        public override void ProcessResult(IList<PSObject> results)
        {
        }

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {
            base.AddPSCommandParameters(psCommand);
            // A null or empty Alias is omitted rather than sent as an empty value.
            if (!string.IsNullOrEmpty(alias))
                psCommand.AddParameter("Alias", alias);

			psCommand.AddParameter("Confirm", false);
        }

        #endregion

        private string alias;

        public string Alias
        {
			get { return alias; }
			set { alias = value; }
		}
    }
}
