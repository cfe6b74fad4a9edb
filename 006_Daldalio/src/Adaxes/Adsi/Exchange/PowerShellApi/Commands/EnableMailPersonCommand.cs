/*
 * Adds ExternalEmailAddress to the shared enable parameters for the contact and mail user
 * commands.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal abstract class EnableMailPersonCommand : EnableMailCommandBase
    {
        #region IPSCommand Members

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {
            base.AddPSCommandParameters(psCommand);

            // Unlike Alias this is added with no check, so an unset address is passed as a null
            // parameter value.
            psCommand.AddParameter("ExternalEmailAddress", externalEmailAddress);
        }

        #endregion

        private string externalEmailAddress;
        public string ExternalEmailAddress
        {
            get { return externalEmailAddress; }
            set { externalEmailAddress = value; }
        }
    }
}
