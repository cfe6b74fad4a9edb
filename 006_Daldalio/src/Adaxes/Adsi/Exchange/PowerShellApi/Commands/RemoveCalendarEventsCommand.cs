/*
 * Builds a Remove-CalendarEvents call for one identity. The call always cancels organized
 * meetings, turns confirmation off and sends the query start date. The query window is added only
 * when one is set, and the cmdlet's results are ignored.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    [ExchangeOnlineCmdlet]
    internal class RemoveCalendarEventsCommand : IdentityPowerShellCommand
    {
        public const string CmdletName = @"Remove-CalendarEvents";
        
        public const int MaxPossibleWindow = 1825;

        private DateTime queryStartTime;

        /// <summary>
        /// Null means the cmdlet receives no QueryWindowInDays parameter at all.
        /// </summary>
        private int? queryWindowInDays;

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
            // Added with no value, as a switch parameter.
            psCommand.AddParameter("CancelOrganizedMeetings");
            psCommand.AddParameter("Confirm", false);
            // Sent even if QueryStartTime was never assigned, in which case it is
            // default(DateTime).
            psCommand.AddParameter(@"QueryStartDate", QueryStartTime);
            if (QueryWindowInDays.HasValue)
            {
                psCommand.AddParameter(@"QueryWindowInDays", QueryWindowInDays);
            }
        }

        public override void ProcessResult(System.Collections.Generic.IList<System.Management.Automation.PSObject> results)
        {
            // noop
        }

        public DateTime QueryStartTime
        {
            get
            {
                return queryStartTime;
            }
            set
            {
                queryStartTime = value;
            }
        }

        public int? QueryWindowInDays
        {
            get
            {
                return queryWindowInDays;
            }
            set
            {
                queryWindowInDays = value;
            }
        }
    }
}
