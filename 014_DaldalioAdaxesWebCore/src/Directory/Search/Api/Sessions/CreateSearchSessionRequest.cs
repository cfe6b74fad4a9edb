/*
 * Request to open a search session over the given roots, which are required.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api.Sessions;

public class CreateSearchSessionRequest : IRequest<DirectorySearchSessionDto>
{
    [Required]
    public CreateDirectorySearchSessionRootDto[] Roots { get; set; }
}
