/*
 * Describes changes to an approval request's approvers: a modifications collection of directory
 * keys, and four nullable flags which, unlike the plain bools in ApprovalRequestApproversDto, can
 * also be left null.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Dto
{
    public class SetApprovalsParametersDto
    {
        public CollectionModificationsDto<DirectoryObjectKey> Approvers
        {
            get; set;
        }

        public bool? ManagerOfInitiator
        {
            get; set;
        }

        public bool? OwnersOfInitiatorOU
        {
            get; set;
        }

        public bool? OwnersOrManagerOfObject
        {
            get; set;
        }

        public bool? OwnersOfObjectOU
        {
            get; set;
        }
    }
}
