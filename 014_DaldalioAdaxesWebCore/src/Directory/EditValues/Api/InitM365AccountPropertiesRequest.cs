/*
 * Binds a session id from the route and a body holding one integer Usn, which the handler passes
 * to the session's M365 account property initialisation.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Directory.EditValues;

namespace Daldalio.Adaxes.Web.Core.Directory.EditValues.Api
{
    public class InitM365AccountPropertiesRequest : IRequest<SetPropertyValuesResultDto>
    {
        [Required]
        [FromRoute]
        public string Id { get; set; }

        [Required]
        [FromBody]
        public InitM365AccountPropertiesRequestBody Body { get; set; }

        public class InitM365AccountPropertiesRequestBody
        {
            public int Usn { get; set; }
        }
    }
}
