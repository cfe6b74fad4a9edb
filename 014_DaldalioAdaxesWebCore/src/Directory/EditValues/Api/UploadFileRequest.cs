/*
 * Binds a session id from the route and a required form file, which the handler stores as a
 * session blob.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.Core.Directory.EditValues.Api
{
    public class UploadFileRequest : IRequest<string>
    {
        [Required]
        [FromRoute]
        public string Id { get; set; }

        [Required]
        [FromForm]
        public IFormFile File { get; set; }
    }
}
