/*
 * A mediator request to spell out a password as a list of items. The password must be present and
 * may arrive encrypted in JSON.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using MediatR;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.Core.Directory.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Password.Api
{
    public class SpellOutPasswordRequest : IRequest<PasswordSpellOutItemDto[]>
    {
        [Required]
        [JsonConverter(typeof(PossiblyEncryptedStringJsonConverter))]
        public string Password { get; set; }
    }
}
