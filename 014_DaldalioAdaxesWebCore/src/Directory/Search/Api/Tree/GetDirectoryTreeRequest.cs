/*
 * Request for the next batch of nodes from a tree build, by its required id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api.Tree;

public class GetDirectoryTreeRequest : IRequest<DirectoryTreeNodeDto[]?>
{
    [Required]
    public Guid Id { get; set; }
}
