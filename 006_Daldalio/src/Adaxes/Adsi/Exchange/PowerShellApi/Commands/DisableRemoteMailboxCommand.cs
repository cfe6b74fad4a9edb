/*
 * Builds Disable-RemoteMailbox: after the shared disable parameters it adds the Archive switch
 * only when Archive is true, and it ignores any cmdlet output.
 */
using PSObject = System.Management.Automation.PSObject;
using System.Collections.Generic;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class DisableRemoteMailboxCommand : DisableMailCommandBase
    {
        #region IPSCommand Members

        public override string Name
        {
            get { return "Disable-RemoteMailbox"; }
        }

        public override void ProcessResult(IList<PSObject> results)
        {
        }

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {
            base.AddPSCommandParameters(psCommand);

            if (archive)
                psCommand.AddParameter("Archive");
        }

        #endregion

        /// <summary>
        /// With the default false no Archive switch is sent, so the archive is targeted only when
        /// this is set.
        /// </summary>
        private bool archive = false;
        public bool Archive
        {
            get { return archive; }
            set { archive = value; }
        }
    }
}
