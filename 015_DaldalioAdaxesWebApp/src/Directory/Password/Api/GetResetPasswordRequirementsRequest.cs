/*
 * MediatR request for the password requirements that apply to resetting the passwords of several
 * directory objects.
 */
using MediatR;
using Daldalio.Adaxes.Models.Directory.Password;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Password.Api;

public class
    GetResetPasswordRequirementsRequest : DirectoryObjectsRequestBase,
    IRequest<PasswordRequirementDto[]> {
}
