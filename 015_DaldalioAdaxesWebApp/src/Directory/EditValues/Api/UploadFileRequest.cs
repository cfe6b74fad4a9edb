using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.App.Directory.EditValues.Api
{
    /// <summary>
    /// MediatR request for uploading a file containing property values to be imported into the edit session.
    /// </summary>
    public class UploadFileRequest : IRequest<string>
    {
        /// <summary>
        /// Gets or sets identifier of the session.
        /// </summary>
        [Required]
        [FromRoute]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the file to import.
        /// </summary>
        [Required]
        [FromForm]
        public IFormFile File { get; set; }
    }
}
