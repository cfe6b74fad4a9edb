using System.Globalization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.Operations
{
    /// <summary>
    /// Gets move mailbox request information.
    /// </summary>
    internal class GetMoveMailboxRequestInfoOperation : ProcessMoveMailboxRequestOperation
    {
        private readonly bool includeReport;
        /// <summary>
        /// Null until an Exchange interface has filled it in.
        /// </summary>
        private AdmMoveExchangeMailboxRequestInfo result;

        /// <param name="targetObject">Object with move mailbox request.</param>
        /// <param name="includeReport">Value indicating whether request report has to be retrieved.</param>
        public GetMoveMailboxRequestInfoOperation(IAdmObject targetObject, bool includeReport)
            : base(targetObject)
        {
            // Whether the report is requested is kept for the interface that runs the operation.
            this.includeReport = includeReport;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format(
                CultureInfo.CurrentCulture, ActionNameTemplates.ExchangeGetMoveMailboxRequestPresentCapitalizedTemplate,
                BuildTargetObjectDisplayName());
        }

        /// <summary>
        /// Value indicating whether request report has to be retrieved.
        /// </summary>
        public bool IncludeReport
        {
            get { return includeReport; }
        }

        /// <summary>
        /// Result of the operation execution.
        /// </summary>
        public AdmMoveExchangeMailboxRequestInfo Result
        {
            // Null if no interface has run the operation yet.
            get { return result; }
            set { result = value; }
        }
    }
}
