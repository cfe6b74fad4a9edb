/*
 * A username and password pair for verification, with an optional Id that is omitted from JSON
 * when null. Password is read and written through PossiblyEncryptedStringJsonConverter. The
 * parameterless constructor leaves every property null, and the other constructor assigns both
 * strings without checks.
 */
using System;
using System.Text.Json.Serialization;

using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Models.Common
{
    /// <summary>
    /// The credential for verification.
    /// </summary>
    public class UserCredentialDto
    {
        public string Username { get; set; }

        [JsonConverter(typeof(PossiblyEncryptedStringJsonConverter))]
        public string Password { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public Guid? Id { get; set; }

        public UserCredentialDto()
        {
        }

        public UserCredentialDto(string username, string password)
        {
            Username = username;
            Password = password;
        }
    }
}
