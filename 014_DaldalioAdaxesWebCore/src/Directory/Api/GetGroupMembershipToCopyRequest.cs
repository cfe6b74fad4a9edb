/*
 * Request for the group memberships of one directory object that can be copied to the described
 * new object, with an optional selection for the returned groups.
 */
using MediatR;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    public class GetGroupMembershipToCopyRequest : DirectoryObjectRequestBase, IRequest<DirectoryGroupDto[]>
    {
        [Required]
        public NewDirectoryObjectInfoDto To { get; set; }

        public DirectoryObjectFetchParametersClientData Select { get; set; }
    }
}
