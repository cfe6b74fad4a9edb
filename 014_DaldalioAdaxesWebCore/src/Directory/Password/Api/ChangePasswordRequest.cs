using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.Directory.Password.Api
{
    /// <summary>
    /// Empty strings pass validation, so a blank old or new password is allowed; null is rejected,
    /// and each value may arrive encrypted.
    /// </summary>
    public class ChangePasswordRequest : DirectoryObjectOperationRequest
    {
        /// <summary>
        /// Gets or sets the old password to be changed.
        /// </summary>
        [Required(AllowEmptyStrings = true), JsonConverter(typeof(PossiblyEncryptedStringJsonConverter))]
        public string OldPassword { get; set; }

        /// <summary>
        /// Gets or sets the new password value.
        /// </summary>
        [Required(AllowEmptyStrings = true), JsonConverter(typeof(PossiblyEncryptedStringJsonConverter))]
        public string NewPassword { get; set; }
    }
}
