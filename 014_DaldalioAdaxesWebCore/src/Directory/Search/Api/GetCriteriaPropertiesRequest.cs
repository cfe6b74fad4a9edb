/*
 * Query for criteria properties, optionally narrowed by object types and property names.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api;

public class GetCriteriaPropertiesRequest : IRequest<CriteriaPropertyDto[]>
{
    public string[]? ObjectTypes { get; set; }
    public string[]? PropertyNames { get; set; }
}
