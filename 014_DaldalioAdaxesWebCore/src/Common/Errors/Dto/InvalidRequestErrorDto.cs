/*
 * Error body that carries the model validation state, serialized under the name "modelstate".
 */
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Daldalio.Adaxes.Web.Core.Common.Errors.Dto
{
    public class InvalidRequestErrorDto : ErrorDto
    {
        [JsonPropertyName("modelstate")]
        public ModelStateDictionary ModelState { get; set; }
    }
}
