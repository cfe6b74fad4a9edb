/*
 * MediatR request for the password requirements that apply to changing one directory object's
 * password.
 */
using MediatR;
using Daldalio.Adaxes.Models.Directory.Password;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Password.Api;

public class
    GetChangePasswordRequirementsRequest : DirectoryObjectRequestBase,
    IRequest<PasswordRequirementDto[]> {
}
