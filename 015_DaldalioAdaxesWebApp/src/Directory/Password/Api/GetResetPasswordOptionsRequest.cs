/*
 * MediatR request for the options available when resetting one directory object's password.
 */
using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.App.Directory.Password.Api;

public class GetResetPasswordOptionsRequest :
    DirectoryObjectRequestBase, IRequest<ResetPasswordOptions> {
}
