/*
 * Exposes directory-object lookups to authenticated callers: a single object, the top-level
 * objects, a DN-to-GUID conversion, a photo and property values. Each action binds its request
 * object and hands it to Mediator.Send, so the matching MediatR handler produces the response. The
 * controller itself keeps no state between calls.
 */
using System;
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects.Api;

namespace Daldalio.Adaxes.Web.Configurator.Controllers
{
    [Route("api/directoryObjects")]
    [Authorize]
    [ApiController]
    public class DirectoryObjectsController : MediatorApiController
    {
        [HttpGet]
        public Task<DirectoryObjectDto> GetObject([FromQuery] GetDirectoryObjectRequest request)
        {
            // The guard turns a null request into an exception before it reaches the mediator. The
            // same guard comes before every send in this controller except the parameterless
            // top-level one.
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            return Mediator.Send(request);
        }


        [HttpGet("topLevel")]
        public Task<DirectoryObjectDto[]> GetTopLevelObjects()
        {
            return Mediator.Send(new GetTopLevelDirectoryObjectsRequest());
        }


        /// <summary>
        /// Unlike the query-bound GET lookups, this action reads its request from the body and
        /// returns only the GUID the handler resolves.
        /// </summary>
        [HttpPost("convertObjectDnToGuid")]
        public Task<Guid> ConvertObjectDnToGuid([FromBody] GetObjectGuidRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            return Mediator.Send(request);
        }


        [HttpGet("photo")]
        public Task<byte[]> GetPhotoData([FromQuery] GetPhotoRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            return Mediator.Send(request);
        }


        [HttpGet("properties")]
        public Task<GetPropertyValuesResultDto> GetObjectProperties([FromQuery] GetDirectoryObjectPropertiesRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            return Mediator.Send(request);
        }
    }
}
