/*
 * Lists an approval request's approvers as directory objects, plus four independent flags for
 * initiator- and object-related approver groups; every property is a plain settable value.
 */
using Daldalio.Adaxes.Models.Directory;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Dto
{
    public class ApprovalRequestApproversDto
    {
        public DirectoryObjectDto[] Approvers
        {
            get; set;
        }

        public bool ManagerOfInitiator
        {
            get; set;
        }

        public bool OwnersOfInitiatorOU
        {
            get; set;
        }

        public bool OwnersOrManagerOfObject
        {
            get; set;
        }

        public bool OwnersOfObjectOU
        {
            get; set;
        }
    }
}
