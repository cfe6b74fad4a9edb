using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;

namespace Daldalio.Adaxes.Web.Core.ApprovalRequests.Api
{
    /// <summary>
    /// MediatR request whose handler returns initiators as directory object DTOs; Parameters is
    /// marked required.
    /// </summary>
    public class GetInitiatorsRequest : MediatR.IRequest<DirectoryObjectDto[]>
    {
        [Required]
        public ApprovalRequestQueryParamsDto Parameters { get; set; }
    }
}
