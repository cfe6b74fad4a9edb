using System;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;

namespace Daldalio.Adaxes.ApprovalRequests
{
    /// <summary>
    /// Contains parameters for an approval request query.
    /// </summary>
    [Serializable]
    public class ApprovalRequestQueryParams
    {
        /// <summary>
        /// Gets or sets the type of the query.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public ApprovalRequestQueryType Type
        {
            get;
            set;
        }

        public ApprovalRequestState RequestState
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable dates and ids mean that bound or filter is not applied.
        /// </summary>
        public DateTime? StartDateUtc
        {
            get;
            set;
        }

        public DateTime? EndDateUtc
        {
            get;
            set;
        }

        public Guid? Initiator
        {
            get;
            set;
        }
        
        public Guid? ProcessedBy
        {
            get;
            set;
        }
    }
}
