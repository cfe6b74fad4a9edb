/*
 * A MediatR request that takes an optional comma-separated list of object types and returns a list
 * of property aliases.
 */
#nullable enable


using System.Collections.Generic;
using MediatR;

using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Schema.Api;

public class GetAliasesRequest : IRequest<IList<PropertyAliasDto>>
{
    public CommaSeparatedStringCollection? ObjectTypes { get; set; }
}
