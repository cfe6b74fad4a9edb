/*
 * MediatR request carrying a password to confirm for a single directory object, answered with a
 * ConfirmPasswordResultDto.
 */
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Web.Common.AccessControl;
using MediatR;
using Daldalio.Adaxes.Web.App.Directory.Password.Dto;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using SecuritySensitiveData = Daldalio.Adaxes.Web.Common.AccessControl.SecuritySensitiveData;

namespace Daldalio.Adaxes.Web.App.Directory.Password.Api;

public class ConfirmPasswordRequest : DirectoryObjectRequestBase, IRequest<ConfirmPasswordResultDto> {
    /// <summary>
    /// [Required] makes data-annotation validation reject the request when the password is null.
    /// </summary>
    [Required]
    public SecuritySensitiveData Password { get; set; }
}
