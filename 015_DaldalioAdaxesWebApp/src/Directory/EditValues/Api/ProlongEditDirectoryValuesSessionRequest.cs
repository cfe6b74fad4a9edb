/*
 * Extends the lifetime of the edit session named in the route; the handler also prolongs that
 * session's stored blobs.
 */
using System.ComponentModel.DataAnnotations;

using MediatR;

using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Web.App.Directory.EditValues.Dto;


namespace Daldalio.Adaxes.Web.App.Directory.EditValues.Api
{
    public class ProlongEditDirectoryValuesSessionRequest : IRequest<ProlongEditDirectoryValuesSessionResultDto>
    {
        [Required]
        [FromRoute]
        public string Id { get; set; }
    }
}
