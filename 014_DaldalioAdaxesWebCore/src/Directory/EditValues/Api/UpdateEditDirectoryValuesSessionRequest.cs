/*
 * Binds a session id and optional property names from the body; when the names are null, the
 * session's properties stay as they are, and the session is prolonged either way.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.Directory.EditValues.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.EditValues.Api
{
    public class UpdateEditDirectoryValuesSessionRequest : IRequest<EditDirectoryValuesSessionDto>
    {
        [Required]
        [FromRoute]
        public string Id { get; set; }

        [FromBody]
        public string[] Properties { get; set; }
    }
}
