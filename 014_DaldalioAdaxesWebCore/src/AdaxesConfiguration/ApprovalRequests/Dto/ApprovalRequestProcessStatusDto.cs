/*
 * Carries an approval request's processing state for the API: the state, plus optionally who
 * processed it, when, and why.
 */
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto
{
    public class ApprovalRequestProcessStatusDto
    {
        public ApprovalRequestState State { get; set; }
        public object? By { get; set; }
        public DateTime? Date { get; set; }
        public string? Reason { get; set; }
    }
}
