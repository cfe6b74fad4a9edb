/*
 * Exposes value reference operations to authenticated callers as POST endpoints under
 * api/valueReferences: resolve, validate, parse, format and chunk. Each action binds its request
 * from the body and returns the mediator's result unchanged.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Api;
using Daldalio.Adaxes.Web.Core.Utils.ValueReferences.Dto;

namespace Daldalio.Adaxes.Web.Core.Controllers;

[Authorize]
[Route("api/valueReferences")]
[ApiController]
public class ValueReferencesController : MediatorApiController
{
    [HttpPost("resolve")]
    public Task<object?[]?> Resolve(ResolveValueReferenceRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost("validate")]
    public Task<ValidateValueReferenceResult> Validate(ValidateValueReferenceRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost("parse")]
    public Task<ValueReferenceDto> Validate(ParseValueReferenceRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost("format")]
    public Task<string> Format(FormatValueReferenceRequest request)
    {
        return Mediator.Send(request);
    }

    [HttpPost("chunk")]
    public Task<ValrefExpressionDto> Chunk(ChunkValueReferenceRequest request)
    {
        return Mediator.Send(request);
    }
}
