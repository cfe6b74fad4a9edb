using System;
using System.Linq;
using MediatR;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api;

/// <summary>
/// Request for the criteria object types, optionally narrowed to the named types.
/// </summary>
public class GetCriteriaObjectTypesRequest : IRequest<CriteriaObjectTypeDto[]>
{
    private readonly string[] objectTypes;

    /// <param name="objectTypes">Specifies object types to return.
    /// If specified types are not valid, invalid types will be ignored.</param>
    public GetCriteriaObjectTypesRequest(CommaSeparatedStringCollection? objectTypes = null)
    {
        // A null collection becomes an empty array, so the handler never sees null and an empty
        // list means "no filter".
        this.objectTypes = objectTypes?.ToArray() ?? Array.Empty<string>();
    }

    public string[] ObjectTypes => this.objectTypes;
}
