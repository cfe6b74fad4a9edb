/*
 * Lists the object types known to the criteria schema as transfer objects, each with its default
 * property name, optionally narrowed to the type names in the request. The handler builds and
 * initializes its own schema once, in the constructor, from the service context; Handle only reads
 * it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi.Criteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api;

[ServiceRegistration(typeof(IRequestHandler<GetCriteriaObjectTypesRequest, CriteriaObjectTypeDto[]>))]
public class GetCriteriaObjectTypesRequestHandler : IRequestHandler<GetCriteriaObjectTypesRequest, CriteriaObjectTypeDto[]>
{
    /// <summary>
    /// Created and initialized in the constructor, so Init has run before GetObjectTypes or
    /// GetDefaultProperty is called.
    /// </summary>
    private readonly IAdmCriteriaSchema criteriaSchema;

    public GetCriteriaObjectTypesRequestHandler(IAdaxesService adaxesService)
    {
        ExceptionHelper.ThrowIfNull(adaxesService, nameof(adaxesService));

        this.criteriaSchema = new CriteriaSchema();
        this.criteriaSchema.Init(adaxesService.ServiceContext);
    }

    public Task<CriteriaObjectTypeDto[]> Handle(GetCriteriaObjectTypesRequest request, CancellationToken cancellationToken)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        // Case-insensitive set, so a request for "USER" matches a type named "user", and duplicate
        // names in the request collapse into one.
        HashSet<string> filter = new(StringComparer.OrdinalIgnoreCase);

        foreach (string type in request.ObjectTypes)
        {
            filter.Add(type);
        }

        IAdmCriteriaObjectType[] criteriaObjectTypes = this.criteriaSchema.GetObjectTypes();

        var criteriaObjectTypeDtos = new List<CriteriaObjectTypeDto>();
        foreach (IAdmCriteriaObjectType objectType in criteriaObjectTypes)
        {
            // An empty filter means no types were asked for, so every schema type is returned;
            // requested names that are not in the schema match nothing and are dropped.
            if (filter.Count == 0 || filter.Contains(objectType.Name))
            {
                criteriaObjectTypeDtos.Add(new()
                {
                    Name = objectType.Name,
                    DisplayName = objectType.DisplayName,
                    DirectoryType = objectType.DirectoryType,
                    DefaultPropertyName = this.criteriaSchema.GetDefaultProperty(objectType.Name).Name
                });
            }
        }

        return Task.FromResult(criteriaObjectTypeDtos.ToArray());
    }
}
