/*
 * Defines a MediatR request, answered with an OperationResult, that carries the authenticator
 * application to activate for a directory object, its secret key and a verification code; all
 * three are required.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Api.AuthApps;

public class ActivateAuthApplicationRequest : DirectoryObjectRequestBase, IRequest<OperationResult>
{
    [Required]
    public AuthApplication App { get; set; }

    [Required]
    public string SecretKey { get; set; }

    [Required]
    public string VerificationCode { get; set; }
}
