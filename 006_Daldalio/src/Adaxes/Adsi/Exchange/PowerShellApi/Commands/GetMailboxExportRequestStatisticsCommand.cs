/*
 * Runs Get-MailboxExportRequestStatistics for one request identity, optionally with IncludeReport,
 * and keeps the first returned object as a RequestStatisticsPropertySet in Result.
 */
using System.Collections.Generic;
using System.Management.Automation;
using PSObject = System.Management.Automation.PSObject;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class GetMailboxExportRequestStatisticsCommand : MailboxExportBaseCommand
    {
        #region <PowerShell parameters>

        private string identity;
        public string Identity
        {
            get { return identity; }
            set { identity = value; }
        }

        private bool includeReport;
        public bool IncludeReport
        {
            get { return includeReport; }
            set { includeReport = value; }
        }

        #endregion

        private RequestStatisticsPropertySet result;
        public RequestStatisticsPropertySet Result
        {
            get { return result; }
        }

        #region IPowerShellCommand Members

        public override string Name { get { return "Get-MailboxExportRequestStatistics"; } }

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {
            // Identity is added before the base parameters and without a null check, so an unset
            // identity is sent as null.
            psCommand.AddParameter("Identity", identity);
            base.AddPSCommandParameters(psCommand);
            if (includeReport)
                psCommand.AddParameter("IncludeReport");
        }

        /// <summary>
        /// Null or empty output leaves Result as it was, so a value from an earlier call survives;
        /// when several objects come back, only the first is loaded.
        /// </summary>
        public override void ProcessResult(IList<PSObject> results)
        {
            if (results == null || results.Count == 0)
                return;

            result = new RequestStatisticsPropertySet();
            result.LoadFromPSObject(results[0]);
        }

        #endregion
    }
}
