/*
 * Binds a session id from the route and a body with the required names of the properties whose
 * modifications the session resets; the reply carries the updated values converted for the client.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Directory.EditValues;

namespace Daldalio.Adaxes.Web.Core.Directory.EditValues.Api
{
    public class ResetPropertyModificationsRequest : IRequest<SetPropertyValuesResultDto>
    {
        [Required]
        [FromRoute]
        public string Id { get; set; }

        [Required]
        [FromBody]
        public ResetPropertyValuesRequestBody Body { get; set; }

        public class ResetPropertyValuesRequestBody
        {
            [Required]
            public string[] Properties { get; set; }
        }
    }
}
