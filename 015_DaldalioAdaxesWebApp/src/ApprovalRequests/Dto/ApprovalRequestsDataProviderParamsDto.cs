/*
 * Marks list-view provider parameters as the approval requests kind and carries the query
 * parameters that the provider factory turns into search criteria.
 */
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Dto;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Dto
{
    public class ApprovalRequestsDataProviderParamsDto : ListViewDataProviderParamsDto
    {
        public const string TypeName = "ApprovalRequests";

        /// <summary>
        /// Marked Required so data-annotation validation rejects a payload without query
        /// parameters.
        /// </summary>
        [Required]
        public ApprovalRequestQueryParamsDto QueryParams
        {
            get;
            set;
        }
    }
}
