/*
 * Asks for the status of a mailbox export request, identified by its request ID, and optionally
 * for its report. The base constructors reject targets without a mailbox and Exchange Online
 * targets before the report flag is stored. An API fills RequestInfo, which stays null until then.
 */
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    internal class GetMailboxExportRequestStatusOperation : MailboxExportBaseOperation
    {
        private readonly bool includeReport;

        private IAdmExportExchangeMailboxRequestInfo requestInfo;

        public GetMailboxExportRequestStatusOperation(IAdmObject targetObject, string requestId, bool includeReport)
            : base(targetObject, requestId)
        {
            this.includeReport = includeReport;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            string format = ActionNameTemplates.GetExportMailboxRequestStatusPresentCapitalizedTemplate;
            string objectDisplayName = BuildTargetObjectDisplayName();

            // Fills the localized status template with the target's display name.
            return string.Format(CultureInfo.CurrentCulture, format, objectDisplayName);
        }

        public bool IncludeReport
        {
            get { return includeReport; }
        }

        public IAdmExportExchangeMailboxRequestInfo RequestInfo
        {
            get { return requestInfo; }
            set { requestInfo = value; }
        }
    }
}
