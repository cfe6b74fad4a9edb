/*
 * Uses Get-MailboxPermission to read a single object as an ADUserPropertySet. It adds the
 * selection parameters, then ReadFromDomainController, a ResultSize of 1 and silenced warnings,
 * and User returns the first result or null.
 */
using System;
using System.Collections.ObjectModel;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    [ExchangeOnlineCmdlet]
    internal class GetMailboxPermissionAsADObjectCommand
        : GetExchangeObjectCommand<ADUserPropertySet>
    {
        public const string CmdletName = "Get-MailboxPermission";

        #region IPSCommand Members

        public override string Name
        {
            get { return CmdletName; }
        }

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {
            if (psCommand == null)
            {
                throw new ArgumentNullException("psCommand");
            }

            base.AddPSCommandParameters(psCommand);

            psCommand.AddParameter("ReadFromDomainController");

            psCommand.AddParameter("ResultSize", 1);

            // SilentlyContinue suppresses warning messages without stopping the cmdlet.
            psCommand.AddParameter("WarningAction", "SilentlyContinue");
        }

        #endregion

        public ADUserPropertySet User
        {
            get
            {
                // An empty result collection gives null rather than an index error.
                ReadOnlyCollection<ADUserPropertySet> results = GetResultObjects();

                return results.Count > 0 ? results[0] : null;
            }
        }
    }
}
