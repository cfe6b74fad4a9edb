using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.Criteria;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api;

/// <summary>
/// Resolves value references inside criteria against a directory object or the current user.
/// </summary>
public class ResolveCriteriaValueReferenceRequest : IRequest<CriteriaResolveResult>
{
    [Required]
    public CriteriaDto Criteria { get; set; }

    /// <summary>
    /// If null resolve relatively to the authenticated user.
    /// </summary>
    public DirectoryObjectKey? ResolveFor { get; set; }
}
