/*
 * Request for chosen property values of one directory object. It is answered with a
 * GetPropertyValuesResultDto, and the property names are required.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Directory.Api
{
    public class GetDirectoryObjectPropertiesRequest
        : DirectoryObjectRequestBase, IRequest<GetPropertyValuesResultDto>
    {
        [Required]
        public CommaSeparatedStringCollection Properties { get; set; }
    }
}
