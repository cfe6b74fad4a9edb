/*
 * Returns criteria properties for the requested object types, each with display name, syntax,
 * multi-value flag and directory type. Properties can be kept only where their names match the
 * requested names case-insensitively. The schema is created and initialized once in the
 * constructor. Handle reads it and, for each property, asks the private CanBeEmpty helper whether
 * the property may be empty across all the requested types.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api;

[ServiceRegistration(typeof(IRequestHandler<GetCriteriaPropertiesRequest, CriteriaPropertyDto[]>))]
public class GetCriteriaPropertiesRequestHandler : IRequestHandler<GetCriteriaPropertiesRequest, CriteriaPropertyDto[]>
{
    private readonly CriteriaSchema criteriaSchema;

    public GetCriteriaPropertiesRequestHandler(IAdaxesService adaxesService)
    {
        ExceptionHelper.ThrowIfNull(adaxesService, nameof(adaxesService));

        this.criteriaSchema = new CriteriaSchema();
        this.criteriaSchema.Init(adaxesService.ServiceContext);
    }

    public Task<CriteriaPropertyDto[]> Handle(GetCriteriaPropertiesRequest request, CancellationToken cancellationToken)
    {
        if (request == null)
        {
            throw new ArgumentNullException(nameof(request));
        }

        // A null PropertyNames gives an empty set, which the loop below treats as no name filter.
        HashSet<string> filter = new(
            request.PropertyNames ?? Array.Empty<string>(),
            StringComparer.OrdinalIgnoreCase);

        IReadOnlyList<CriteriaProperty> properties = this.criteriaSchema.GetProperties(request.ObjectTypes);
        var propertyDtos = new List<CriteriaPropertyDto>();
        foreach (CriteriaProperty property in properties)
        {
            if (filter.Count == 0 || filter.Contains(property.Name))
            {
                propertyDtos.Add(new CriteriaPropertyDto()
                {
                    Name = property.Name,
                    DisplayName = property.GetDisplayName(request.ObjectTypes),
                    Syntax = property.Syntax,
                    MultiValued = property.MultiValued,
                    CanBeEmpty = this.CanBeEmpty(property, request.ObjectTypes),
                    DirectoryType = property.DirectoryType
                });
            }
        }

        return Task.FromResult(propertyDtos.ToArray());
    }

    /// <summary>
    /// Returns true only if the property can be empty for every listed type, stopping at the first
    /// type that forbids it. When no types are given, the schema's answer for null decides.
    /// Example: for types user and group, where group forbids an empty value, the result is false.
    /// </summary>
    private bool CanBeEmpty(CriteriaProperty property, string[]? objectTypes)
    {
        if (objectTypes == null || objectTypes.Length == 0)
        {
            return property.CanBeEmpty(null);
        }

        foreach (string objectType in objectTypes)
        {
            if (!property.CanBeEmpty(objectType))
            {
                return false;
            }
        }

        return true;
    }
}
