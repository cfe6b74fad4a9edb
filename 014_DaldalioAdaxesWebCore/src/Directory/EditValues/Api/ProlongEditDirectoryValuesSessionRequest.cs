/*
 * Binds only the required session id from the route; the handler extends that session and its
 * stored blobs.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.Directory.EditValues.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.EditValues.Api
{
    public class ProlongEditDirectoryValuesSessionRequest : IRequest<ProlongEditDirectoryValuesSessionResultDto>
    {
        [Required]
        [FromRoute]
        public string Id { get; set; }
    }
}
