/*
 * Binds a session id from the route and a body with the required property values to set in the
 * session.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Directory.EditValues;

namespace Daldalio.Adaxes.Web.Core.Directory.EditValues.Api
{
    public class SetPropertyValuesRequest : IRequest<SetPropertyValuesResultDto>
    {
        [Required]
        [FromRoute]
        public string Id { get; set; }

        [Required]
        [FromBody]
        public SetPropertyValuesRequestBody Body { get; set; }

        public class SetPropertyValuesRequestBody
        {
            [Required]
            public PropertyValuesDto[] Values { get; set; }

            /// <summary>
            /// When true, the handler resolves value references against the authenticated user and
            /// collapses the resulting duplicates before setting the values.
            /// </summary>
            public bool ValueRefsAllowed { get; set; }
        }
    }
}
