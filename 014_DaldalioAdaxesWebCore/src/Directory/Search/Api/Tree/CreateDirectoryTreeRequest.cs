/*
 * Request to start building a directory tree under the given roots for the required object name,
 * with an optional session id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api.Tree;

public class CreateDirectoryTreeRequest : IRequest<Guid>
{
    [Required]
    public ChildObjectsScopeDto[] Roots { get; set; }

    [Required]
    public string ObjectName { get; set; }

    public Guid? SessionId { get; set; }
}
