using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Directory.EditValues;

namespace Daldalio.Adaxes.Web.App.Directory.EditValues.Api
{
    /// <summary>
    /// MediatR request for changing property values.
    /// </summary>
    public class SetPropertyValuesRequest : IRequest<SetPropertyValuesResultDto>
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
        public SetPropertyValuesRequestBody Body { get; set; }

        /// <summary>
        /// Set property values request body.
        /// </summary>
        public class SetPropertyValuesRequestBody
        {
            /// <summary>
            /// Gets or sets modified property properties.
            /// </summary>
            [Required]
            public PropertyValuesDto[] Values { get; set; }
            /// <summary>
            /// Gets or sets indicator which specifies whether to expect property value references
            /// along with property values.
            /// </summary>
            public bool ValueRefsAllowed { get; set; }
        }
    }
}
