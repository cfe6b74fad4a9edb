using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using MediatR;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.App.AccessControl.Dto;
using Daldalio.Adaxes.Web.App.Resources;

namespace Daldalio.Adaxes.Web.App.AccessControl.Api
{
    /// <summary>
    /// Represents a REST API request to create an auth session for the specified user account
    /// in Adaxes.
    /// </summary>
    public class RestApiCreateAuthSessionRequest : IRequest<RestApiAuthSessionDto>
    {
        /// <summary>
        /// Gets or sets the name of the existing domain user account to authenticate as.
        /// </summary>
        [Required]
        public string? Username { get; set; }


        /// <summary>
        /// Gets or sets the password of the domain user account to authenticate as. The value must not be <see langword="null"/> or empty.
        /// </summary>
        [Required]
        [JsonConverter(typeof(PossiblyEncryptedStringJsonConverter))]
        public string? Password { get; set; }
    }
}
