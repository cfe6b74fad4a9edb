using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.App.Directory.EditValues.Dto;

namespace Daldalio.Adaxes.Web.App.Directory.EditValues.Api
{
    /// <summary>
    /// MediatR request for updating edit directory values session.
    /// </summary>
    public class UpdateEditDirectoryValuesSessionRequest : IRequest<EditDirectoryValuesSessionDto>
    {
        /// <summary>
        /// Gets or sets identifier of session.
        /// </summary>
        [Required]
        [FromRoute]
        public string Id { get; set; }
        /// <summary>
        /// Gets or sets properties which should be read from directory service.
        /// </summary>
        [FromBody]
        public string[] Properties { get; set; } 
    }
}
