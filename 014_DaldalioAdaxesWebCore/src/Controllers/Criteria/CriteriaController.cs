using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Api;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;

namespace Daldalio.Adaxes.Web.Core.Controllers.Criteria;

/// <summary>
/// API controller for work with criterias.
/// </summary>
[Authorize]
[Route("api/criteria")]
[ApiController]
public class CriteriaController : MediatorApiController
{
    /// <summary>API call for get object types.</summary>
    /// <param name="objectTypes">Get object type parameters.</param>
    /// <returns>Object type info.</returns>
    [HttpGet("objectTypes")]
    public Task<CriteriaObjectTypeDto[]> GetObjectTypes([FromQuery] CommaSeparatedStringCollection? objectTypes = null)
    {
        // A null or missing objectTypes value is passed on as null rather than rejected here.
        return Mediator.Send(new GetCriteriaObjectTypesRequest(objectTypes));
    }

    /// <summary>API call for get properties.</summary>
    /// <param name="request">Get property parameters.</param>
    /// <returns>Properties info.</returns>
    [HttpPost("properties")]
    public Task<CriteriaPropertyDto[]> GetProperties(GetCriteriaPropertiesRequest? request)
    {
        // A missing body becomes a default request, so the handler never receives null.
        return Mediator.Send(request ?? new GetCriteriaPropertiesRequest());
    }

    /// <summary>API for get descriptions for criteria nodes.</summary>
    /// <param name="request">Descriptions parameters.</param>
    /// <returns>Descriptions.</returns>
    [HttpPost("getDescriptions")]
    public Task<string[]> GetDescriptions(GetCriteriaItemsDescriptionsRequest request)
    {
        // The result holds one description per criteria node in the request.
        return Mediator.Send(request);
    }

    /// <summary>API for get descriptions for criteria.</summary>
    /// <param name="request">Description parameters.</param>
    /// <returns>Descriptions.</returns>
    [HttpPost("getDescription")]
    public Task<string> GetCriteriaDescription(GetCriteriaDescriptionRequest request)
    {
        return Mediator.Send(request);
    }

    /// <summary>API for validate criteria.</summary>
    /// <param name="request">Validate criteria parameters.</param>
    /// <returns>Validation results.</returns>
    [HttpPost("validate")]
    public Task<CriteriaItemValidationResult[]> Validate(ValidateCriteriaRequest request)
    {
        return Mediator.Send(request);
    }

    /// <summary>API for validate referance in criteria attribute value.</summary>
    /// <param name="request">Validate parameters.</param>
    /// <returns>Resolve result.</returns>
    [HttpPost("resolve")]
    public Task<CriteriaResolveResult> Resolve(ResolveCriteriaValueReferenceRequest request)
    {
        // Checks a reference typed into a criteria attribute value and returns what it resolves
        // to.
        return Mediator.Send(request);
    }
}
