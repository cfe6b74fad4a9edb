/*
 * Carries two integer counts, Requests and Approvals, each settable and defaulting to zero.
 */
namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Dto
{
    public class ApprovalCountDto
    {
        public int Requests
        {
            get; set;
        }

        public int Approvals
        {
            get; set;
        }

    }
}
