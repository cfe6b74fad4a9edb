/*
 * MediatR request that carries a new password for one directory object to be confirmed and is
 * answered with a ConfirmPasswordResultDto; validation accepts an empty password but rejects a
 * null one.
 */
using MediatR;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Password.Dto;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.Directory.Password.Api
{
    public class ConfirmPasswordRequest : DirectoryObjectRequestBase, IRequest<ConfirmPasswordResultDto>
    {
        /// <summary>
        /// Gets or sets the new password value to be confirmed.
        /// </summary>
        [Required(AllowEmptyStrings = true), JsonConverter(typeof(PossiblyEncryptedStringJsonConverter))]
        public string Password { get; set; }
    }
}
