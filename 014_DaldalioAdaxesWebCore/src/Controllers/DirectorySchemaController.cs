/*
 * Exposes directory schema lookups under api/directorySchema as thin HTTP endpoints. Each action
 * builds or binds a request object and hands it to Mediator.Send, returning whatever the matching
 * handler produces. No action holds state or changes results, so response shapes and error
 * behavior come entirely from the handlers. GET actions bind their request from the query string.
 * The getByNames and isRequired actions are POSTs whose complex parameter is bound from the body,
 * because ApiController infers body binding when no attribute is given.
 */
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Directory.Schema.Syntaxes.Dto;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Api;
using Daldalio.Adaxes.Web.Core.Directory.Schema.Dto;

namespace Daldalio.Adaxes.Web.Core.Controllers;

[Route("api/directorySchema")]
[ApiController]
public class DirectorySchemaController : MediatorApiController
{
    [HttpGet("syntaxes")]
    public Task<SyntaxDto[]> GetSyntaxes()
    {
        // The syntax list takes no input, so a parameterless generic request is sent, and its type
        // argument fixes the result type.
        GetEmptyRequest<SyntaxDto[]> request = new();

        return Mediator.Send(request);
    }

    [HttpGet("preloadProperties")]
    public Task<IList<PropertyDto>> PreloadProperties()
    {
        // Also parameterless: unlike GetProperties, nothing from the query string shapes this
        // request.
        GetInitialPropertiesRequest request = new();
        
        return Mediator.Send(request);
    }

    [HttpGet("aliases")]
    public Task<IList<PropertyAliasDto>> GetAliases([FromQuery] GetAliasesRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpGet("objectTypes")]
    public Task<IList<ObjectTypeDto>> GetObjectTypes([FromQuery] GetObjectTypesRequest request)
    {
        return Mediator.Send(request);
    }

    /// <summary>
    /// Name lists travel in the POST body rather than the query string, and the getByNames segment
    /// keeps this route apart from GET objectTypes.
    /// </summary>
    [HttpPost("objectTypes/getByNames")]
    public Task<IList<ObjectTypeDto>> GetObjectTypesByName(GetObjectTypesByNameRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpGet("properties")]
    public Task<IList<PropertyDto>> GetProperties([FromQuery] GetPropertiesRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost("properties/getByNames")]
    public Task<IList<PropertyDto>> GetPropertiesByName(GetPropertiesByNameRequest request)
    {
        return Mediator.Send(request);
    }

    /// <summary>
    /// Answers with a single boolean from the handler, taking its input from the body like the
    /// other POST actions.
    /// </summary>
    [HttpPost("properties/isRequired")]
    public Task<bool> IsPropertyRequired(IsPropertyRequiredRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost("displayNames/properties/getByNames")]
    public Task<IList<PropertyDisplayNameDto>> GetPropertiesDisplayNames(GetPropertyDisplayNamesByNameRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpGet("displayNames/properties")]
    public Task<IList<PropertyDisplayNameDto>> GetPropertiesDefaultDisplayNames([FromQuery] GetPropertyDisplayNamesRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost("displayNames/objectTypes/getByNames")]
    public Task<IList<ObjectTypeDisplayNameDto>> GetObjectTypesDisplayNames(
        GetObjectTypeDisplayNamesByNameRequest request)
    {
        return Mediator.Send(request);
    }
}
