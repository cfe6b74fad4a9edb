/*
 * Request to delete a stored directory tree build by its required id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MediatR;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api.Tree;

public class DeleteDirectoryTreeRequest : IRequest<Unit>
{
    [Required]
    public Guid Id { get; set; }
}
