/*
 * MediatR request carrying the old and new passwords for a single directory object; sending it
 * yields an OperationResult. The alias at the top pins SecuritySensitiveData to the
 * Common.AccessControl type, because Core.AccessControl is imported as well.
 */
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Web.Common.AccessControl;
using MediatR;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using SecuritySensitiveData = Daldalio.Adaxes.Web.Common.AccessControl.SecuritySensitiveData;

namespace Daldalio.Adaxes.Web.App.Directory.Password.Api;

public class
    ChangePasswordRequest : DirectoryObjectRequestBase, IRequest<OperationResult> {
    /// <summary>
    /// [Required] makes data-annotation validation reject the request when either password is null.
    /// </summary>
    [Required]
    public SecuritySensitiveData OldPassword { get; set; }

    [Required]
    public SecuritySensitiveData NewPassword { get; set; }
}
