/*
 * Marks list-view provider parameters as the approvers kind for one approval request, keyed by its
 * Guid; Required never catches Guid.Empty, because a non-nullable Guid always has a value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Dto;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Dto
{
    public class ApproversDataProviderParamsDto : ListViewDataProviderParamsDto
    {
        public const string TypeName = "ApprovalRequestApprovers";

        [Required]
        public Guid ApprovalRequestId { get; set; }
    }
}
