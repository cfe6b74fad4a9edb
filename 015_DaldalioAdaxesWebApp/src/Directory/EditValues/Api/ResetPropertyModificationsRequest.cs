using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Directory.EditValues;

namespace Daldalio.Adaxes.Web.App.Directory.EditValues.Api
{
    /// <summary>
    /// MediatR request for resetting updated properties to stored values.
    /// </summary>
    public class ResetPropertyModificationsRequest : IRequest<SetPropertyValuesResultDto>
    {
        /// <summary>
        /// Gets or sets identifier of the session.
        /// </summary>
        [Required]
        [FromRoute]
        public string Id { get; set; }
        /// <summary>
        /// Gets or sets the request body.
        /// </summary>
        [Required]
        [FromBody]
        public ResetPropertyValuesRequestBody Body { get; set; }

        /// <summary>
        /// Reset property request body.
        /// </summary>
        public class ResetPropertyValuesRequestBody
        {
            /// <summary>
            /// Gets or sets property names.
            /// </summary>
            [Required]
            public string[] Properties { get; set; }
        }
    }
}
