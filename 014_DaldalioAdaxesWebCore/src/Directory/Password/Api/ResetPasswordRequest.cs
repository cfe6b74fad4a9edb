/*
 * Carries the inputs for resetting a directory object's password: a new password that may arrive
 * encrypted in JSON, an optional template, an account unlock flag and reset options.
 */
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Password.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.Directory.Password.Api
{
    public class ResetPasswordRequest : DirectoryObjectOperationRequest
    {
        [JsonConverter(typeof(PossiblyEncryptedStringJsonConverter))]
        public string Password { get; set; }
        public string PasswordTemplate { get; set; }
        public bool UnlockAccount { get; set; }

        /// <summary>
        /// Starts as a new instance, so a request whose JSON leaves out Options still carries one.
        /// </summary>
        public ResetPasswordOptions Options { get; set; } = new ResetPasswordOptions();
    }
}
