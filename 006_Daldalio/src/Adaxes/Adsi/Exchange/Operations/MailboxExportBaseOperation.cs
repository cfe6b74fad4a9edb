/*
 * Base for mailbox export operations: it requires a mailbox target whose organization is not
 * Exchange Online and keeps the request ID for derived operations.
 */
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    internal abstract class MailboxExportBaseOperation : MailboxOperation
    {
        private readonly string requestId;

        protected MailboxExportBaseOperation(IAdmObject targetObject, string requestId)
            : base(targetObject)
        {
            // Checked after the mailbox checks in the base constructor and before the request ID
            // is stored.
            ThrowIfOrganizationIsExchangeOnline(RecipientInfo.Organization);

            this.requestId = requestId;
        }

        public string RequestId
        {
            get { return requestId; }
        }
    }
}
