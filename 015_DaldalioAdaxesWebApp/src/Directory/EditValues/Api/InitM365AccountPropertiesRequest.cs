/*
 * Asks the edit session named in the route to initialise its M365 account properties, passing the
 * body's Usn; the handler returns the changed values.
 */
using System.ComponentModel.DataAnnotations;

using MediatR;

using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Directory.EditValues;


namespace Daldalio.Adaxes.Web.App.Directory.EditValues.Api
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
